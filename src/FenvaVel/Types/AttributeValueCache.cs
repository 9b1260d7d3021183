/*
 * Precomputes, for each enum value, a result that a caller-supplied function derives from one
 * attribute on that enum member.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FenvaVel.Types {
    public class AttributeValueCache<Type, Attribute, AttributeType> where Type : struct{
        readonly Dictionary<Type, AttributeType> cache = new Dictionary<Type, AttributeType>();

        public AttributeValueCache(Func<Attribute, AttributeType> attributeValueFunc) : this(attributeValueFunc, default(AttributeType)) {}

        public AttributeValueCache(Func<Attribute, AttributeType> attributeValueFunc, AttributeType defaultValue) {
            // A non-enum struct leaves the cache empty, so every lookup throws
            // KeyNotFoundException.
            if(typeof(Type).IsEnum) {
                foreach(Type value in Enum.GetValues(typeof(Type))) {
                    this.cache[value] = GetAttributeValue(value, attributeValueFunc, defaultValue);
                }
            }
        }
        public AttributeType this[Type value] {
            get {return this.cache[value];}
        }

        private AttributeType GetAttributeValue(Type value, Func<Attribute, AttributeType> attributeValueFunc, AttributeType defaultValue) {
            var memInfo = typeof(Type).GetMember(value.ToString());
            if(memInfo.Length > 0) {
                var attribs = memInfo[0].GetCustomAttributes(typeof(Attribute), false);
                // Only the first matching attribute is passed on. Members without one, or values
                // with no named member, get defaultValue instead.
                if(attribs.Length > 0) {
                    return(attributeValueFunc((Attribute)attribs[0]));
                }
            }
            return defaultValue;
        }
    }
}
