/*
 * Carries one InsertState transition; the constructor takes the new value first and the old one
 * second, so callers must pass them in that order.
 */
using System;
using RenriRix.Enums;

namespace RenriRix.Events
{
    public class InsertStateChangeEventArgs : EventArgs
    {
        public InsertState NewValue { get; }
        public InsertState OldValue { get; }

        public InsertStateChangeEventArgs(InsertState newValue, InsertState oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}
