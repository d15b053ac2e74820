// A stand-in for Paint.NET's property system (namespace PaintDotNet.PropertySystem), not Paint.NET
// itself: only the members that the Highlight plug-in and its host example call, written from
// those callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PaintDotNet.PropertySystem
{
    /// <summary>
    /// A named value that refuses a value outside its range.
    /// </summary>
    public class Property
    {
        object value;

        protected Property(object name, object defaultValue, object minValue, object maxValue)
        {
            Name = name.ToString();
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            value = defaultValue;
        }

        public string Name { get; private set; }

        public object DefaultValue { get; private set; }

        public object MinValue { get; private set; }

        public object MaxValue { get; private set; }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                if (!IsInRange(value))
                {
                    throw new ArgumentOutOfRangeException(Name, value, Name + " takes " + MinValue + " to " + MaxValue);
                }
                this.value = value;
            }
        }

        protected virtual bool IsInRange(object newValue)
        {
            return MinValue == null || (((IComparable)newValue).CompareTo(MinValue) >= 0 && ((IComparable)newValue).CompareTo(MaxValue) <= 0);
        }
    }

    public class Property<T> : Property
    {
        public Property(object name, T defaultValue, object minValue = null, object maxValue = null)
            : base(name, defaultValue, minValue, maxValue)
        {
        }

        public new T Value
        {
            get
            {
                return (T)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
    }

    public sealed class DoubleProperty : Property<double>
    {
        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class Int32Property : Property<int>
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class DoubleVectorProperty : Property<Pair<double, double>>
    {
        public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValue, Pair<double, double> maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }

        protected override bool IsInRange(object newValue)
        {
            Pair<double, double> value = (Pair<double, double>)newValue;
            Pair<double, double> min = (Pair<double, double>)MinValue;
            Pair<double, double> max = (Pair<double, double>)MaxValue;
            return value.First >= min.First && value.First <= max.First && value.Second >= min.Second && value.Second <= max.Second;
        }
    }

    /// <summary>
    /// Its Value is one of ValueChoices; MinValue and MaxValue are the first and last.
    /// </summary>
    public sealed class StaticListChoiceProperty : Property<object>
    {
        StaticListChoiceProperty(object name, object[] valueChoices, object defaultValue)
            : base(name, defaultValue, valueChoices[0], valueChoices[valueChoices.Length - 1])
        {
            ValueChoices = valueChoices;
        }

        public object[] ValueChoices { get; private set; }

        protected override bool IsInRange(object newValue)
        {
            return Array.IndexOf(ValueChoices, newValue) >= 0;
        }

        public static StaticListChoiceProperty CreateForEnum<TEnum>(object name, TEnum defaultValue, bool sortByName)
            where TEnum : struct
        {
            object[] choices = new object[Enum.GetValues(typeof(TEnum)).Length];
            Enum.GetValues(typeof(TEnum)).CopyTo(choices, 0);
            if (sortByName)
            {
                Array.Sort(choices, (x, y) => string.CompareOrdinal(x.ToString(), y.ToString()));
            }
            return new StaticListChoiceProperty(name, choices, defaultValue);
        }
    }

    public sealed class PropertyCollection : IEnumerable<Property>
    {
        readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = new List<Property>(properties);
        }

        public Property this[object propertyName]
        {
            get
            {
                Property property = properties.Find(p => p.Name == propertyName.ToString());
                if (property == null)
                {
                    throw new KeyNotFoundException("There is no property " + propertyName);
                }
                return property;
            }
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
