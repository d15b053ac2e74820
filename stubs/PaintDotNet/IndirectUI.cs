// A stand-in for Paint.NET's dialog description (namespace PaintDotNet.IndirectUI), not Paint.NET
// itself: it records what the plug-in asks of each control, for the host to read back, and draws
// nothing.
using System.Collections.Generic;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        SliderSmallChange,
        SliderLargeChange,
        UpDownIncrement,
        SliderSmallChangeX,
        SliderLargeChangeX,
        UpDownIncrementX,
        SliderSmallChangeY,
        SliderLargeChangeY,
        UpDownIncrementY,
        StaticImageUnderlay,
        WindowTitle
    }

    public enum PropertyControlType
    {
        Slider,
        PanAndSlider,
        DropDown,
        ColorWheel
    }

    public sealed class PropertyControlInfo
    {
        public PropertyControlInfo(Property property)
        {
            Property = property;
            ControlType = property is DoubleVectorProperty ? PropertyControlType.PanAndSlider
                : property is StaticListChoiceProperty ? PropertyControlType.DropDown
                : PropertyControlType.Slider;
            ControlProperties = new Dictionary<ControlInfoPropertyNames, object>();
            ControlProperties[ControlInfoPropertyNames.DisplayName] = property.Name;
            ValueDisplayNames = new Dictionary<object, string>();
        }

        public Property Property { get; private set; }

        public PropertyControlType ControlType { get; set; }

        public Dictionary<ControlInfoPropertyNames, object> ControlProperties { get; private set; }

        public Dictionary<object, string> ValueDisplayNames { get; private set; }

        public void SetValueDisplayName(object value, string displayName)
        {
            ValueDisplayNames[value] = displayName;
        }
    }

    /// <summary>
    /// One control a property, in the properties' order.
    /// </summary>
    public sealed class ControlInfo
    {
        public ControlInfo(IEnumerable<Property> properties)
        {
            Controls = new List<PropertyControlInfo>();
            foreach (Property property in properties)
            {
                Controls.Add(new PropertyControlInfo(property));
            }
        }

        public List<PropertyControlInfo> Controls { get; private set; }

        public PropertyControlInfo FindControlForPropertyName(object propertyName)
        {
            return Controls.Find(c => c.Property.Name == propertyName.ToString());
        }

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName, object value)
        {
            FindControlForPropertyName(propertyName).ControlProperties[controlPropertyName] = value;
        }

        public void SetPropertyControlType(object propertyName, PropertyControlType controlType)
        {
            FindControlForPropertyName(propertyName).ControlType = controlType;
        }
    }
}
