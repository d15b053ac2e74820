/*
 * Runs the Highlight effect once from the command line. It loads IN.png twice: once as the source,
 * and once as the destination, which starts equal to the source. It prints the effect's menu entry
 * and support details, and fills the effect's environment from the primary, secondary and
 * selection arguments. It creates one PropertyCollection, describes it on the console when the
 * effect is configurable, and changes it through Apply with the other Name=value arguments. Only
 * then is the collection wrapped in the token given to SetRenderInfo, after which Render runs
 * strip by strip over the selection's bounds and the destination is saved as OUT.png.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using HighlightEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace HighlightHost
{
    /// <summary>
    /// Does the host's part for the Highlight plug-in: HighlightHost.exe IN.png OUT.png [Name=value ...]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Only the two paths are required; every Name=value argument after them is optional.
            // Too few arguments give exit code 2, a failed setting gives 1, and a written file
            // gives 0.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: HighlightHost.exe IN.png OUT.png [Name=value ...]");
                return 2;
            }

            HighlightEffectPlugin effect = new HighlightEffectPlugin();
            // The effect's class must carry this attribute. Its Type names the class that
            // implements IPluginSupportInfo, which the next line creates with its parameterless
            // constructor. The attribute's own DisplayName is printed beside the one that class
            // returns.
            PluginSupportInfoAttribute supportAttribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(effect.GetType(), typeof(PluginSupportInfoAttribute));
            IPluginSupportInfo supportInfo = (IPluginSupportInfo)Activator.CreateInstance(supportAttribute.Type);
            Console.WriteLine("Effects > {0} > {1}, configurable: {2}, icon {3}x{4}", effect.SubmenuName, effect.Name, (effect.EffectFlags & EffectFlags.Configurable) != 0, effect.Image.Width, effect.Image.Height);
            Console.WriteLine("{0} ({1}) {2} by {3}, {4}", supportInfo.DisplayName, supportAttribute.DisplayName, supportInfo.Version, supportInfo.Author, supportInfo.Copyright);

            // The same file is read into two separate surfaces: the effect reads src and writes
            // dst, so any pixel it does not write keeps the source value in the output.
            Surface src = Load(args[0]);
            Surface dst = Load(args[0]);
            // Colours are given as six hex digits RRGGBB and made opaque. For example,
            // primary=ff8000 parses to 0xff8000, giving R 255, G 128, B 0 and alpha 255. Without
            // the argument, black and white are used.
            effect.EnvironmentParameters = new EffectEnvironmentParameters
            {
                PrimaryColor = ColorBgra.FromOpaqueInt32(Convert.ToInt32(Setting(args, "primary", "000000"), 16)),
                SecondaryColor = ColorBgra.FromOpaqueInt32(Convert.ToInt32(Setting(args, "secondary", "ffffff"), 16)),
                SourceSurface = src
            };
            string selection = Setting(args, "selection", null);
            if (selection != null)
            {
                // selection=x,y,width,height, for example 30,20,60,40, becomes a rectangle with
                // its left edge at 30 and top at 20, 60 wide and 40 high. Without it the effect
                // sees no selection and works on the whole image.
                int[] xywh = Array.ConvertAll(selection.Split(','), int.Parse);
                effect.EnvironmentParameters.Selection = new PdnRegion(new Rectangle(xywh[0], xywh[1], xywh[2], xywh[3]));
            }

            // This collection is shared by the dialog description, the settings loop and the
            // render token. Values set by Apply reach the effect only because SetRenderInfo comes
            // after the loop.
            PropertyCollection props = effect.CreatePropertyCollection();
            if ((effect.EffectFlags & EffectFlags.Configurable) != 0)
            {
                // Only prints what the dialog would show; nothing is read back, so all values come
                // from the arguments.
                ShowDialog(effect, props);
            }

            for (int i = 2; i < args.Length; i++)
            {
                // Splits at the first '=' only, so a value may itself contain '='.
                string[] setting = args[i].Split(new[] { '=' }, 2);
                // These three were already read through Setting and are not properties of the
                // effect.
                if (setting[0] == "primary" || setting[0] == "secondary" || setting[0] == "selection")
                {
                    continue;
                }
                // Any of these throws inside this block and ends the run with code 1, after
                // printing the argument and the message: an unknown property name, an argument
                // without '=', unparsable text, or a value the property refuses.
                try
                {
                    Apply(props[setting[0]], setting[1]);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("{0}: {1}", args[i], e.Message);
                    return 1;
                }
            }

            // The token wraps the same collection that was just changed; dst is passed before src,
            // in the order SetRenderInfo takes them.
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
            // The host renders in slices: here strips of 16 rows, two strips a call.
            Rectangle bounds = effect.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // Rounds the height up to whole strips. A height of 80 gives (80 + 15) / 16 = 5
            // strips, and a height of 70 also gives 5, with a shorter last one. A height of 0
            // gives none, so Render is never called.
            Rectangle[] strips = new Rectangle[(bounds.Height + 15) / 16];
            for (int i = 0; i < strips.Length; i++)
            {
                // Strip i starts 16·i rows below the top and stops at the bounds' bottom at the
                // latest. For a top of 20 and a height of 70, the strips end at rows 36, 52, 68,
                // 84 and 90.
                strips[i] = Rectangle.FromLTRB(bounds.Left, bounds.Top + i * 16, bounds.Right, Math.Min(bounds.Bottom, bounds.Top + i * 16 + 16));
            }
            for (int i = 0; i < strips.Length; i += 2)
            {
                // Each call gets the whole array with a start index and a count. Five strips give
                // the calls (0, 2), (2, 2) and (4, 1), so every strip is rendered once.
                effect.Render(strips, i, Math.Min(2, strips.Length - i));
            }

            // The bitmap is built over dst's pixels, so it shows whatever Render wrote into them.
            dst.CreateAliasedBitmap().Save(args[1], ImageFormat.Png);
            Console.WriteLine("wrote {0}", args[1]);
            return 0;
        }

        /// <summary>
        /// Returns the text after "name=" in the first argument that starts with it, or otherwise
        /// when none does; for primary=ff0000 that is ff0000. All arguments are searched, the two
        /// paths included.
        /// </summary>
        static string Setting(string[] args, string name, string otherwise)
        {
            string found = Array.Find(args, a => a.StartsWith(name + "="));
            return found == null ? otherwise : found.Substring(name.Length + 1);
        }

        static Surface Load(string path)
        {
            // The Bitmap is disposed once its pixels are copied, so the returned surface does not
            // depend on it. Each pixel is read with GetPixel and stored with its channels in B, G,
            // R, A order.
            using (Bitmap image = new Bitmap(path))
            {
                Surface surface = new Surface(image.Width, image.Height);
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color color = image.GetPixel(x, y);
                        surface[x, y] = ColorBgra.FromBgra(color.B, color.G, color.R, color.A);
                    }
                }
                return surface;
            }
        }

        static void ShowDialog(HighlightEffectPlugin effect, PropertyCollection props)
        {
            // Builds the control list over the same props, so the defaults and ranges printed are
            // the ones the settings loop later checks against.
            ControlInfo configUI = effect.CreateConfigUI(props);
            Console.WriteLine("[{0}]", effect.CreateWindowProperties()[ControlInfoPropertyNames.WindowTitle].Value);
            foreach (PropertyControlInfo control in configUI.Controls)
            {
                Property property = control.Property;
                Console.WriteLine("  {0} \"{1}\" {2}, default {3}, range {4}", property.Name, control.ControlProperties[ControlInfoPropertyNames.DisplayName], control.ControlType, property.DefaultValue, "[" + property.MinValue + "] .. [" + property.MaxValue + "]");
                foreach (KeyValuePair<object, string> valueName in control.ValueDisplayNames)
                {
                    // Lists each drop-down choice with its number, which is the number Apply turns
                    // back into that choice.
                    Console.WriteLine("    {0} = {1}", (int)valueName.Key, valueName.Value);
                }
                object underlay;
                // Only a control that was given an underlay image prints this line, showing that
                // image's size.
                if (control.ControlProperties.TryGetValue(ControlInfoPropertyNames.StaticImageUnderlay, out underlay))
                {
                    Console.WriteLine("    over the image, {0}", ((ImageResource)underlay).Image.Size);
                }
            }
        }

        /// <summary>
        /// Amount1=x,y; a choice by its number; a colour wheel's value as RRGGBB; other numbers as they are.
        /// </summary>
        static void Apply(Property property, string text)
        {
            if (property is DoubleVectorProperty)
            {
                // Parsed with the invariant culture, so "Amount1=0.5,-0.25" gives the pair (0.5,
                // -0.25) whatever the machine's locale.
                double[] xy = Array.ConvertAll(text.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
                property.Value = Pair.Create(xy[0], xy[1]);
            }
            else if (property is StaticListChoiceProperty)
            {
                // The number becomes a member of the same enum type as the default, so "Amount9=3"
                // picks the member whose value is 3. A number that is not one of the choices is
                // refused when Value is set.
                property.Value = Enum.ToObject(property.DefaultValue.GetType(), int.Parse(text));
            }
            else if (property is Int32Property)
            {
                // Amount10 takes hex like the colour arguments, so "Amount10=ffcc00" gives
                // 16763904; other integers are decimal.
                property.Value = property.Name == "Amount10" ? Convert.ToInt32(text, 16) : int.Parse(text);
            }
            else
            {
                // Everything else is set as a double, also read locale-independently, so
                // "Amount8=2.5" always means two and a half.
                property.Value = double.Parse(text, CultureInfo.InvariantCulture);
            }
        }
    }
}
