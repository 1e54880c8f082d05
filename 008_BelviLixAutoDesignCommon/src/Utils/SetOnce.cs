/*
 * Holds a value that may be assigned once. The Value getter and setter both lock valueLock, so two
 * concurrent setters cannot both succeed. A constructor default is returned until the first set
 * and does not count as setting.
 */
using System;

namespace BelviLix.AutoDesign.Common.Utils {
    public class SetOnce<T> {
        private readonly bool throwIfNotSet;
        private readonly string valueName;
        private bool isSet;
        private readonly Object valueLock = new Object();
        private T value;

        public SetOnce(string valueName) {
            this.valueName = valueName;
        }

        public SetOnce(string valueName, T defaultValue = default) {
            this.valueName = valueName;
            this.value = defaultValue;
        }

        public T Value {
            get {
                lock (valueLock) {
                    if (!isSet && throwIfNotSet) {
                        throw new InvalidOperationException("Attempting to access '" + valueName + "' value which hasn't been set.");
                    }
                    return value;
                }
            }
            set {
                lock (valueLock) {
                    if (isSet) {
                        // GetType().Name of a generic carries its arity, so a SetOnce<int> named x
                        // reports "SetOnce`1<System.Int32> 'x'".
                        String type = $"{GetType().Name}<{GetType().GenericTypeArguments[0]}>";
                        throw new InvalidOperationException($"Attempting set {type} '{this.valueName}' value multiple times.");
                    }
                    this.value = value;
                    this.isSet = true;
                }
            }
        }

        public static implicit operator T(SetOnce<T> once) {
            // Reads the field directly, without the lock or the set check.
            return once.value;
        }
    }
}
