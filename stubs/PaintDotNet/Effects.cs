// A stand-in for Paint.NET's effect base (namespace PaintDotNet.Effects), not Paint.NET itself:
// only the members that the Highlight plug-in overrides or calls, and the public calls by which a
// host drives them, written from those callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        None = 0,
        Configurable = 1
    }

    public static class SubmenuNames
    {
        public const string Render = "Render";
    }

    /// <summary>
    /// What the host tells an effect of the image and the editor's state.
    /// </summary>
    public sealed class EffectEnvironmentParameters
    {
        public ColorBgra PrimaryColor { get; set; }

        public ColorBgra SecondaryColor { get; set; }

        public Surface SourceSurface { get; set; }

        /// <summary>
        /// The host's selection, or null when there is none.
        /// </summary>
        public PdnRegion Selection { get; set; }

        /// <summary>
        /// The selection clipped to boundingRectangle, or all of it when there is no selection.
        /// </summary>
        public PdnRegion GetSelection(Rectangle boundingRectangle)
        {
            return Selection == null ? new PdnRegion(boundingRectangle) : new PdnRegion(Rectangle.Intersect(Selection.GetBoundsInt(), boundingRectangle));
        }
    }

    public sealed class PropertyBasedEffectConfigToken
    {
        readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            this.properties = properties;
        }

        public T GetProperty<T>(object propertyName)
            where T : Property
        {
            return (T)properties[propertyName];
        }
    }

    public abstract class PropertyBasedEffect
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubmenuName = subMenuName;
            EffectFlags = flags;
        }

        public string Name { get; private set; }

        public Image Image { get; private set; }

        public string SubmenuName { get; private set; }

        public EffectFlags EffectFlags { get; private set; }

        public EffectEnvironmentParameters EnvironmentParameters { get; set; }

        protected RenderArgs DstArgs { get; private set; }

        protected RenderArgs SrcArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        public ControlInfo CreateConfigUI(PropertyCollection props)
        {
            return OnCreateConfigUI(props);
        }

        /// <summary>
        /// The dialog window's own properties, WindowTitle among them, as the effect sets them.
        /// </summary>
        public PropertyCollection CreateWindowProperties()
        {
            PropertyCollection props = new PropertyCollection(new List<Property> { new Property<string>(ControlInfoPropertyNames.WindowTitle, Name) });
            OnCustomizeConfigUIWindowProperties(props);
            return props;
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        public static ControlInfo CreateDefaultConfigUI(IEnumerable<Property> props)
        {
            return new ControlInfo(props);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected abstract ControlInfo OnCreateConfigUI(PropertyCollection props);

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
    }
}
