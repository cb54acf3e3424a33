/*
 * Describes one monitored event: its register, validity register, bit mask and read length, the
 * record texts, and the state last logged, which EventState limits to None, Active or Inactive.
 */
namespace SE.DataAcquisition.DeviceDrivers.Acti9Active
{
    public class EventInfo
    {
        public int Id { get; set; }
        public int Register { get; set; }
        public int ValidRegister { get; set; }
        public int Mask { get; set; }
        public EventState LastLoggedState { get; set; }
        public string CauseH { get; set; }
        public string CauseValue { get; set; }
        public string EffectH { get; set; }
        public ushort NumberRegisters
        {
            get; set;
        }
    }

    public enum EventState
    {
        None=0, Active= 22, Inactive = 38
    }
}
