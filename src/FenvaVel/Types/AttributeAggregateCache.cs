/*
 * Precomputes, for each value of an enum, a result that a caller-supplied function derives from
 * all attributes of one type on that enum member. The whole cache is filled in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FenvaVel.Types {
    public class AttributeAggregateCache<Type, Attribute, AggregateType> where Type : struct {
        readonly Dictionary<Type, AggregateType> cache = new Dictionary<Type, AggregateType>();

        public AttributeAggregateCache(Func<Attribute[], AggregateType> attributeAggregateFunc) : this(attributeAggregateFunc, default(AggregateType)) {}

        public AttributeAggregateCache(Func<Attribute[], AggregateType> attributeAggregateFunc, AggregateType defaultValue) {
            // For a non-enum struct the cache stays empty, so every indexer lookup throws
            // KeyNotFoundException.
            if(typeof(Type).IsEnum) {
                foreach(Type value in Enum.GetValues(typeof(Type))) {
                    this.cache[value] = GetAttributeAggregate(value, attributeAggregateFunc, defaultValue);
                }
            }
        }
        public AggregateType this[Type value] {
            get {return this.cache[value];}
        }

        private AggregateType GetAttributeAggregate(Type value, Func<Attribute[], AggregateType> attributeAggregateFunc, AggregateType defaultValue = default(AggregateType)) {
            if(attributeAggregateFunc != null) {
                var memInfo = typeof(Type).GetMember(value.ToString());
                if(memInfo.Length > 0) {
                    // Non-inherited attributes are cast into a typed array, which may be empty, so
                    // the function always sees the full set of matching attributes.
                    var attribs = Array.ConvertAll(memInfo[0].GetCustomAttributes(typeof(Attribute), false), attrib => (Attribute)attrib);
                    return attributeAggregateFunc(attribs);
                }
            }
            // Reached with a null function or when no member matches the value's name.
            return defaultValue;
        }
    }
}
