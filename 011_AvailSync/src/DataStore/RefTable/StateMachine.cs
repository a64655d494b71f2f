using System;
using Avail.Sync.DataStore.RefData;

namespace Avail.Sync.DataStore.RefTable
{
    /// <summary>
    /// The packager's states. Each name is the name the packager's state machine gives the state,
    /// so ToString() of an entry can be passed to a transition.
    /// </summary>
    public sealed class StateMachine
    {
        public static readonly RefData<StateMachine> INIT = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0001"), "Init");
        public static readonly RefData<StateMachine> STARTUP = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0002"), "Startup");
        public static readonly RefData<StateMachine> ENUMJOBS = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0003"), "EnumJobs");
        public static readonly RefData<StateMachine> ACTIVE = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0004"), "Active");
        public static readonly RefData<StateMachine> REGISTRATION = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0005"), "Registration");
        public static readonly RefData<StateMachine> RECEIVEBEGIN = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0006"), "ReceiveBegin");
        public static readonly RefData<StateMachine> RECEIVING = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0007"), "Receiving");
        public static readonly RefData<StateMachine> RECEIVEEND = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0008"), "ReceiveEnd");
        public static readonly RefData<StateMachine> TRANSMITBEGIN = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E0009"), "TransmitBegin");
        public static readonly RefData<StateMachine> TRANSMITTING = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E000A"), "Transmitting");
        public static readonly RefData<StateMachine> TRANSMITEND = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E000B"), "TransmitEnd");
        public static readonly RefData<StateMachine> ERROR = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E000C"), "Error");
        public static readonly RefData<StateMachine> SHUTDOWN = new RefData<StateMachine>(Guid.Parse("5B1C0E0A-4F6D-4C38-9A51-0C2A1D7E000D"), "Shutdown");
    }
}
