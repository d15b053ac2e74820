/*
 * Checks HighlightEffectPlugin through the same calls a host makes. Create gives the effect a
 * 100x80 surface of one colour, fixed primary and secondary colours and an optional selection.
 * Prepare builds a fresh property collection, applies name/value settings and calls SetRenderInfo
 * with a destination copied from the source, and Render then renders the clipped selection bounds
 * as one rectangle. Because every pixel starts as Source, any changed pixel is one the effect
 * wrote. The tests cover registration data, property defaults and ranges, the dialog description,
 * and rendered results: where the centre lands, degenerate settings, strip-wise rendering,
 * differences between types and one symmetry.
 */
using System;
using System.Drawing;
using System.Linq;
using HighlightEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Xunit;
using Options = HighlightEffect.HighlightEffectPlugin.Amount9Options;

namespace Highlight.Tests
{
    /// <summary>
    /// Drives HighlightEffectPlugin through the host's calls, as examples/HighlightHost does.
    /// </summary>
    public class HighlightEffectPluginTests
    {
        /// <summary>
        /// Source and Secondary are opaque, while Primary has alpha 200. Read as 0xRRGGBB, Primary
        /// is 0x123456, the value the property test expects as Amount10's default.
        /// </summary>
        static readonly ColorBgra Source = ColorBgra.FromBgra(120, 60, 40, 255);
        static readonly ColorBgra Primary = ColorBgra.FromBgra(0x56, 0x34, 0x12, 200);
        static readonly ColorBgra Secondary = ColorBgra.FromBgra(250, 240, 230, 255);

        /// <summary>
        /// A null selection leaves EnvironmentParameters.Selection null, so GetSelection later
        /// covers the whole 100x80 image.
        /// </summary>
        static HighlightEffectPlugin Create(PdnRegion selection = null)
        {
            Surface src = new Surface(100, 80);
            foreach (Point p in Points(src))
            {
                src[p.X, p.Y] = Source;
            }
            HighlightEffectPlugin effect = new HighlightEffectPlugin();
            effect.EnvironmentParameters = new EffectEnvironmentParameters { PrimaryColor = Primary, SecondaryColor = Secondary, SourceSurface = src, Selection = selection };
            return effect;
        }

        static Point[] Points(Surface surface)
        {
            // Uses row-major order: index i maps to (i % width, i / width), so on a 100-wide
            // surface i = 150 is (50, 1). Pixels uses the same order, so two pixel arrays can be
            // compared position by position.
            return Enumerable.Range(0, surface.Width * surface.Height).Select(i => new Point(i % surface.Width, i / surface.Width)).ToArray();
        }

        static ColorBgra[] Pixels(Surface surface)
        {
            return Points(surface).Select(p => surface[p.X, p.Y]).ToArray();
        }

        /// <summary>
        /// Sets the properties (name, value, name, value ...), then SetRenderInfo with a destination
        /// that starts as a copy of the source.
        /// </summary>
        static Surface Prepare(HighlightEffectPlugin effect, object[] settings)
        {
            PropertyCollection props = effect.CreatePropertyCollection();
            for (int i = 0; i < settings.Length; i += 2)
            {
                // Each value must be boxed as the property's own type. The stub's range check
                // calls CompareTo between the value and its bounds, so passing 10 instead of 10.0
                // for a double property throws rather than converting.
                props[settings[i]].Value = settings[i + 1];
            }
            Surface src = effect.EnvironmentParameters.SourceSurface;
            // A fresh destination each time, so reusing one effect for several renders carries
            // over no pixels. Because it starts as a copy of the source, untouched pixels still
            // equal Source.
            Surface dst = new Surface(src.Width, src.Height);
            foreach (Point p in Points(src))
            {
                dst[p.X, p.Y] = src[p.X, p.Y];
            }
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
            return dst;
        }

        static Surface Render(HighlightEffectPlugin effect, params object[] settings)
        {
            Surface dst = Prepare(effect, settings);
            // Renders one rectangle covering the whole clipped selection, with start index 0 and
            // count 1, in place of the host's strips.
            effect.Render(new[] { effect.EnvironmentParameters.GetSelection(dst.Bounds).GetBoundsInt() }, 0, 1);
            return dst;
        }

        [Fact]
        public void RegistrationListsHighlightUnderRenderWithIconAndSupportInfo()
        {
            HighlightEffectPlugin effect = new HighlightEffectPlugin();
            PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(HighlightEffectPlugin), typeof(PluginSupportInfoAttribute));
            IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(attribute.Type);

            Assert.Equal("Highlight", effect.Name);
            Assert.Equal(SubmenuNames.Render, effect.SubmenuName);
            // Exactly Configurable, with no other flag set.
            Assert.Equal(EffectFlags.Configurable, effect.EffectFlags);
            Assert.Equal(new Size(16, 16), effect.Image.Size);
            Assert.Equal("Highlight", attribute.DisplayName);
            Assert.Equal("Highlight", info.DisplayName);
            Assert.Equal("Sam Example", info.Author);
        }

        [Fact]
        public void PropertyCollectionHasElevenPropertiesWithTheirDefaultsAndRanges()
        {
            PropertyCollection props = Create().CreatePropertyCollection();

            // One row per property in PropertyNames order, each as default, minimum, maximum. The
            // boxed types matter, since 2.0 and 2 are not equal as objects.
            object[][] expected =
            {
                new object[] { Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0) },
                new object[] { 0.0, -1.0, 1.0 },
                new object[] { 0.0, -1.0, 1.0 },
                new object[] { 2.0, 0.0, 20.0 },
                new object[] { 2.0, 0.0, 20.0 },
                new object[] { 2.0, 0.0, 20.0 },
                new object[] { 2.0, 0.0, 20.0 },
                new object[] { 2.0, 0.01, 20.0 },
                new object[] { Options.Amount9Option1, Options.Amount9Option1, Options.Amount9Option11 },
                new object[] { 0x123456, 0, 0xffffff },
                new object[] { 255, 0, 255 }
            };
            // Property order must match the order in which Enum.GetNames lists PropertyNames.
            Assert.Equal(Enum.GetNames(typeof(HighlightEffectPlugin.PropertyNames)), props.Select(p => p.Name));
            Assert.Equal(expected, props.Select(p => new[] { p.DefaultValue, p.MinValue, p.MaxValue }));
            // The choices must be every enum value in Enum.GetValues order, which also makes the
            // first and last the minimum and maximum checked above.
            Assert.Equal(Enum.GetValues(typeof(Options)).Cast<object>(), ((StaticListChoiceProperty)props["Amount9"]).ValueChoices);
        }

        [Fact]
        public void ConfigUiHasTitleLabelsTypeNamesColourWheelAndTheSourceUnderThePosition()
        {
            HighlightEffectPlugin effect = Create();
            PropertyCollection props = effect.CreatePropertyCollection();
            ControlInfo configUI = effect.CreateConfigUI(props);

            // The title is compared as one exact string, spacing included.
            Assert.Equal("Highlight                       July 2014   Sam Example", effect.CreateWindowProperties()[ControlInfoPropertyNames.WindowTitle].Value);
            // Labels are compared exactly and in property order, including the trailing space in
            // the label of the type choice.
            Assert.Equal(
                new[] { "position", "angle", "wide ellipse/circle(0)/tall ellipse", "inner radius or rainbow factor", "middle radius", "outer radius", "overall line width", "overall size", "type of highlight ", "tint (change primary/secondary for black/white)", "transparency" },
                configUI.Controls.Select(c => c.ControlProperties[ControlInfoPropertyNames.DisplayName]));
            PropertyControlInfo types = configUI.FindControlForPropertyName(HighlightEffectPlugin.PropertyNames.Amount9);
            // Looks up a label for each choice in ValueChoices order; a choice without a label
            // throws from the dictionary.
            Assert.Equal(
                new[] { "0.water glint", "1.rainbow flare", "2.false Sun", "3.sea urchin", "4.odd orb", "5.Saturn (planet = primary/secondary, ring = tint/primary)", "6.TNT", "7.hard hex sun", "8. 6 way mist", "9.Venus (5 way)", "10.spectrum halo" },
                ((StaticListChoiceProperty)props["Amount9"]).ValueChoices.Select(choice => types.ValueDisplayNames[choice]));
            // In the stub a plain Int32Property starts as a slider, so this control type can only
            // come from the effect setting it.
            Assert.Equal(PropertyControlType.ColorWheel, configUI.FindControlForPropertyName("Amount10").ControlType);
            Assert.Equal(0.01, configUI.FindControlForPropertyName("Amount1").ControlProperties[ControlInfoPropertyNames.UpDownIncrementY]);
            // The position control's underlay is an image of the source surface: it has the
            // surface's size, and its last pixel is Source read as ARGB, with R 40, G 60 and B
            // 120.
            Bitmap underlay = (Bitmap)((ImageResource)configUI.FindControlForPropertyName("Amount1").ControlProperties[ControlInfoPropertyNames.StaticImageUnderlay]).Image;
            Assert.Equal(new Size(100, 80), underlay.Size);
            Assert.Equal(Color.FromArgb(255, 40, 60, 120), underlay.GetPixel(99, 79));
        }

        [Fact]
        public void DefaultsPaintTheSecondaryColourAtTheCentreOnly()
        {
            // With all defaults, only the centre (50, 40) of the 100x80 image takes the secondary
            // colour, and a pixel away from it keeps the source.
            Surface dst = Render(Create());

            Assert.Equal(new[] { new Point(50, 40) }, Points(dst).Where(p => dst[p.X, p.Y] == Secondary));
            Assert.Equal(Source, dst[5, 5]);
        }

        [Fact]
        public void CentreFollowsTheSelectionAndPositionAndNothingOutsideTheSelectionChanges()
        {
            Rectangle selection = new Rectangle(30, 20, 60, 40);
            // The selection's centre is (60, 40). The expected point moves it right by 0.5 of the
            // half-width 30, to x 75, and keeps y at 40 for a vertical position of 0.
            Surface dst = Render(Create(new PdnRegion(selection)), "Amount1", Pair.Create(0.5, 0.0));

            Assert.Equal(new[] { new Point(75, 40) }, Points(dst).Where(p => dst[p.X, p.Y] == Secondary));
            // Every pixel outside the selection must still be Source.
            Assert.All(Points(dst).Where(p => !selection.Contains(p)), p => Assert.Equal(Source, dst[p.X, p.Y]));

            // A selection past the image's edge counts only its part inside the image.
            Surface clipped = Render(Create(new PdnRegion(new Rectangle(40, 30, 100, 100))));
            // The selection clips to x 40–100 and y 30–80, a 60x50 rectangle whose centre is (70,
            // 55).
            Assert.Equal(new[] { new Point(70, 55) }, Points(clipped).Where(p => clipped[p.X, p.Y] == Secondary));
        }

        [Fact]
        public void TransparencyZeroLeavesTheSource()
        {
            // Amount11 is an Int32Property, so 0 is passed as an int. Size 10.0 makes the drawing
            // larger than the centre pixel, so an unchanged image shows the zero takes effect
            // everywhere.
            Surface dst = Render(Create(), "Amount8", 10.0, "Amount11", 0);

            Assert.All(Pixels(dst), pixel => Assert.Equal(Source, pixel));
        }

        [Fact]
        public void BlackTintIsTheSecondaryColourAndMidGreyForTheSpectrumHalo()
        {
            // One effect renders five times; each Render builds new settings and a new
            // destination, so the results are independent.
            HighlightEffectPlugin effect = Create();
            ColorBgra[] black = Pixels(Render(effect, "Amount8", 10.0, "Amount10", 0));
            ColorBgra[] blackHalo = Pixels(Render(effect, "Amount8", 10.0, "Amount10", 0, "Amount9", Options.Amount9Option11));

            // A black tint (0) must give the same pixels as a tint equal to Secondary.
            Assert.Equal(Pixels(Render(effect, "Amount8", 10.0, "Amount10", ColorBgra.ToOpaqueInt32(Secondary))), black);
            // For the last type, black must instead match the grey 0xafafaf and differ from
            // Secondary.
            Assert.Equal(Pixels(Render(effect, "Amount8", 10.0, "Amount10", 0xafafaf, "Amount9", Options.Amount9Option11)), blackHalo);
            Assert.NotEqual(Pixels(Render(effect, "Amount8", 10.0, "Amount10", ColorBgra.ToOpaqueInt32(Secondary), "Amount9", Options.Amount9Option11)), blackHalo);
        }

        [Fact]
        public void NoTypeErasesPixelsAtSizeNearZeroWidthZeroOrEqualMiddleAndOuterRadii()
        {
            // Each of these makes some type's blend weight a division by zero.
            object[][] settings =
            {
                new object[] { "Amount8", 0.01 },
                new object[] { "Amount7", 0.0 },
                new object[] { "Amount5", 3.0, "Amount6", 2.0, "Amount7", 4.0, "Amount8", 10.0 }
            };
            HighlightEffectPlugin effect = Create();
            // Tries every type after each setting, 3 × 11 = 33 renders, with Amount9 appended
            // last. It lists each pair that leaves any pixel with alpha 0, so a failure names both
            // the type and the setting.
            string[] erased = (from setting in settings
                               from object type in Enum.GetValues(typeof(Options))
                               where Pixels(Render(effect, setting.Concat(new[] { "Amount9", type }).ToArray())).Any(pixel => pixel.A == 0)
                               select type + " with " + string.Join(" ", setting)).ToArray();

            Assert.Empty(erased);
        }

        [Fact]
        public void StripsOverSeveralCallsGiveTheSamePixelsAsOneRectangle()
        {
            // Saturn with the middle radius below the inner one, and a ring reaching the left edge.
            object[] saturn = { "Amount9", Options.Amount9Option6, "Amount4", 2.0, "Amount5", 0.5, "Amount6", 20.0, "Amount8", 20.0 };
            HighlightEffectPlugin effect = Create();
            // The reference renders the whole image as one rectangle; Prepare then applies the
            // same settings again on a new destination for the strip-wise run.
            ColorBgra[] whole = Pixels(Render(effect, saturn));
            Surface dst = Prepare(effect, saturn);
            // Eight strips of 10 rows, from 0–10 up to 70–80, exactly covering the 80-row image.
            Rectangle[] strips = Enumerable.Range(0, 8).Select(i => new Rectangle(0, i * 10, 100, 10)).ToArray();

            // A count of 0 must render nothing.
            effect.Render(strips, 0, 0);
            Assert.All(Pixels(dst), pixel => Assert.Equal(Source, pixel));
            // Calls of 3 and 5 strips together cover each strip once. The result must equal the
            // single-rectangle render, so no pixel may depend on which strips share a call.
            effect.Render(strips, 0, 3);
            effect.Render(strips, 3, 5);
            Assert.Equal(whole, Pixels(dst));
        }

        [Fact]
        public void EachTypeDrawsItsOwnImage()
        {
            HighlightEffectPlugin effect = Create();
            // One image per type, all with the same size and tint.
            ColorBgra[][] images = Enum.GetValues(typeof(Options)).Cast<object>().Select(type => Pixels(Render(effect, "Amount8", 10.0, "Amount10", 0xffcc00, "Amount9", type))).ToArray();

            // Each image must change at least one pixel, and each of the 11 × 10 / 2 = 55 pairs
            // must differ somewhere.
            Assert.All(images, image => Assert.Contains(image, pixel => pixel != Source));
            for (int i = 0; i < images.Length; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    Assert.False(images[i].SequenceEqual(images[j]), "types " + j + " and " + i + " draw the same image");
                }
            }
        }

        [Fact]
        public void WaterGlintIsTheSameAfterAHalfTurnAboutItsCentre()
        {
            Surface dst = Render(Create(), "Amount8", 8.0, "Amount10", 0xffcc00);

            // A half turn about (50, 40) maps (x, y) to (100 − x, 80 − y), so (51, 41) must equal
            // (49, 39). Points with x or y of 0 are left out, since their partners at x 100 or y
            // 80 lie outside the surface.
            Assert.All(Points(dst).Where(p => p.X > 0 && p.Y > 0), p => Assert.Equal(dst[p.X, p.Y], dst[100 - p.X, 80 - p.Y]));
        }
    }
}
