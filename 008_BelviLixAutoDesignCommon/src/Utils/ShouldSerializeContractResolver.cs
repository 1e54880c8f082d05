using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace BelviLix.AutoDesign.Common.Utils {
    /// <summary>
    /// Newtonsoft contract resolver that emits only properties declared on a chosen target type.
    /// </summary>
    public class ShouldSerializeContractResolver : DefaultContractResolver {
        private Type TargetType { get; }
        public ShouldSerializeContractResolver(Type type) {
            TargetType = type;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization) {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            property.ShouldSerialize = instance => {
                Type valueType = instance.GetType();
                // Only instances of the target type or one of its subclasses are restricted;
                // objects of other types, such as nested values, keep all their properties.
                bool isMatchingType = TargetType == valueType || TargetType.IsAssignableFrom(valueType) || TargetType.IsSubclassOf(valueType);
                if (!isMatchingType) return true;
                // Name lookup on the target type; properties added only by a subclass are skipped.
                return (TargetType.GetMember(property.UnderlyingName).Length != 0);
            };

            return property;
        }
    }
}
