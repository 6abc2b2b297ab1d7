/*
 * Bit flags for agent logging. State groups the enter, exit and arrive bits, Event groups handled
 * and unhandled, and All sets every bit except the sign bit.
 */
using System;

namespace Utility.FSM
{
    [Flags]
    public enum AgentLogFlag
    {
        All = 0x7fffffff,
        None = 0x00000000,

        State_Enter = 0x0000001,
        State_Exit = 0x0000002,
        State_Arrive = 0x0000004,
        State = State_Enter | State_Exit | State_Arrive,

        Event_Handled = 0x0000008,
        Event_Unhandled = 0x0000010,
        Event = Event_Handled | Event_Unhandled,
    }
}
