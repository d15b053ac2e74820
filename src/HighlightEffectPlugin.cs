/*
 * Draws one of eleven light-flare patterns over the image, centred on a point placed relative to
 * the selection, using rays, rings and discs coloured from the primary, secondary and tint
 * colours. The host builds the dialog from OnCreatePropertyCollection and OnCreateConfigUI, then
 * calls OnSetRenderInfo, which copies each setting into the instance fields. OnRender then hands
 * each assigned rectangle to Render, which reads those fields but writes none of them. Render
 * turns each pixel's offset from the centre into a rotated, stretched radius and lets the chosen
 * pattern blend colours with the source by radius-based ratios. It then mixes that result with the
 * source by the opacity setting and clamps it to bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet.PropertySystem;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;

namespace HighlightEffect
{
    /// <summary>
    /// Names the support-info type and the display name the host shows for this plugin.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Highlight")]
    public class HighlightEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Used by the constructor as the effect's name. It is static because a base constructor
        /// call can't use instance members.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Highlight";
            }
        }

        /// <summary>
        /// Icon bitmap taken from the project's resources and passed to the base constructor along
        /// with the name.
        /// </summary>
        public static Bitmap StaticImage
        {
            get
            {
                return Highlight.Properties.Resources.highlight;
            }
        }

        /// <summary>
        /// Puts the effect in the Render submenu. The Configurable flag makes the host open the
        /// dialog built below before it renders.
        /// </summary>
        public HighlightEffectPlugin()
            : base(StaticName, StaticImage, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Keys that tie each property to its dialog control and to the value read back in
        /// OnSetRenderInfo. A new member needs a property, a control setup and a read, in all three
        /// places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10,
            Amount11
        }

        /// <summary>
        /// Rotation setting in −1..1. Render multiplies it by π, so the slider spans −180° to 180°.
        /// </summary>
        double Amount2;
        /// <summary>
        /// Ellipse setting in −1..1. Render weights the rotated axes by 1+Amount3 and 1−Amount3
        /// when it measures the radius.
        /// </summary>
        double Amount3;
        /// <summary>
        /// Pattern index 0..10, matching the switch cases in Render and the member order of
        /// Amount9Options.
        /// </summary>
        byte Amount9;

        /// <summary>
        /// Centre offset. Each part lies in −1..1 as a fraction of half the selection's width or
        /// height, and (0,0) is the selection centre.
        /// </summary>
        Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        /// <summary>
        /// Amount4 to Amount6 are the inner, middle and outer radius factors. Render multiplies
        /// them by the size unit lamp and by 1, 2 and 3 respectively.
        /// </summary>
        double Amount4 = 2.0;
        double Amount5 = 2.0;
        double Amount6 = 2.0;
        /// <summary>
        /// Line width in pixels for the band tests, and a multiplier for the angular widths in the
        /// spoke tests.
        /// </summary>
        double Amount7 = 2.0;
        /// <summary>
        /// Overall size. Render turns it into lamp, the pixel unit for all three radii.
        /// </summary>
        double Amount8 = 2.0;
        /// <summary>
        /// Tint colour. Pure black makes Render use the secondary colour instead, or a fixed grey
        /// for pattern 10.
        /// </summary>
        ColorBgra Amount10 = ColorBgra.FromBgr(0, 0, 0);
        /// <summary>
        /// Effect strength 0..255. At 255 the pattern shows fully, and at 0 the source is left
        /// unchanged.
        /// </summary>
        int Amount11 = 255;

        /// <summary>
        /// Declares every setting with its default, minimum and maximum. The property system keeps
        /// values within these ranges, so Render can rely on them.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Position as an (x, y) pair in −1..1, defaulting to the selection centre.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 0.0, -1.0, 1.0));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0.0, -1.0, 1.0));
            // The three radius factors allow 0, which makes the matching radius 0 in Render. The
            // divisions there add 0.1 or use Math.Max so they never divide by zero.
            props.Add(new DoubleProperty(PropertyNames.Amount4, 2.0, 0.0, 20.0));
            props.Add(new DoubleProperty(PropertyNames.Amount5, 2.0, 0.0, 20.0));
            props.Add(new DoubleProperty(PropertyNames.Amount6, 2.0, 0.0, 20.0));
            props.Add(new DoubleProperty(PropertyNames.Amount7, 2.0, 0.0, 20.0));
            // Overall size stops at 0.01, not 0. Even so, lamp truncates to 0 on small selections:
            // 100×100 at 0.01 gives 200×0.01/200 = 0.01, which casts to 0.
            props.Add(new DoubleProperty(PropertyNames.Amount8, 2.0, 0.01, 20.0));
            // Pattern choice built from Amount9Options, defaulting to the first entry, index 0.
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));
            // The tint starts as the current primary colour, stored as an opaque 24-bit integer.
            // Its alpha is dropped and the range is 0 to 0xFFFFFF.
            props.Add(new Int32Property(PropertyNames.Amount10, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff));
            // Opacity defaults to 255, the full effect.
            props.Add(new Int32Property(PropertyNames.Amount11, 255, 0, 255));

            return new PropertyCollection(props);

        }


        /// <summary>
        /// OnSetRenderInfo casts the chosen member to its integer index, so member order decides
        /// which switch case in Render runs. Reordering members changes the pattern behind each
        /// list entry.
        /// </summary>
        public enum Amount9Options
        {
            Amount9Option1,
            Amount9Option2,
            Amount9Option3,
            Amount9Option4,
            Amount9Option5,
            Amount9Option6,
            Amount9Option7,
            Amount9Option8,
            Amount9Option9,
            Amount9Option10,
            Amount9Option11
        }


        /// <summary>
        /// Starts from the default controls, then sets labels, step sizes and control types for
        /// each property.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);


            // The position pad steps by 0.05 and 0.25 on the slider and by 0.01 in the number
            // boxes, on both axes.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "position");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Puts the source image under the position pad so the user can place the centre by
            // eye.
            Surface srcSurface = EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap previewImg = srcSurface.CreateAliasedBitmap();
            ImageResource previewImageResource = ImageResource.FromImage(previewImg);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, previewImageResource);

            // The angle, ellipse and radius controls share one step set: 0.05 small, 0.25 large
            // and 0.01 per number-box click.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);


            // The label marks 0 as a circle. In Render, positive values stretch along the rotated
            // vertical axis.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "wide ellipse/circle(0)/tall ellipse");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            // Besides setting the inner radius, Amount4 sets how long one hue cycle of the rainbow
            // colours is, because mult divides by the inner radius.
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "inner radius or rainbow factor");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);


            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "middle radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "outer radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "overall line width");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "overall size");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrement, 0.01);


            // Each list label starts with the number of the switch case in Render that draws it.
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "type of highlight ");
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "0.water glint");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "1.rainbow flare");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "2.false Sun");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "3.sea urchin");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "4.odd orb");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "5.Saturn (planet = primary/secondary, ring = tint/primary)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "6.TNT");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "7.hard hex sun");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option9, "8. 6 way mist");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option10, "9.Venus (5 way)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option11, "10.spectrum halo");
            // Shown as a colour wheel. The label notes that black selects the secondary colour,
            // which is what Render does.
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "tint (change primary/secondary for black/white)");
            configUI.SetPropertyControlType(PropertyNames.Amount10, PropertyControlType.ColorWheel);
            // Labelled transparency, but Render uses it as opacity: 255 gives the pattern in full
            // and 0 gives the source.
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "transparency");

            return configUI;
        }

        /// <summary>
        /// Copies each property from the token into the fields before rendering begins. Render
        /// reads only these fields, never the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount8).Value;
            // The list choice holds an enum value. Casting it to int and then to byte gives 0..10
            // for the switch.
            Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9).Value;
            // FromOpaqueInt32 sets alpha to 255, so a pure black tint equals ColorBgra.Black in
            // Render's comparisons.
            Amount10 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value);
            Amount11 = newToken.GetProperty<Int32Property>(PropertyNames.Amount11).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog's title bar text, then lets the base class apply its other window
        /// settings.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Highlight                       July 2014   Sam Example";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// The host may call this concurrently with different slices of rectangles. Render writes
        /// only locals and the dst pixels inside its own rectangle, so the calls share no changing
        /// state.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty slice does nothing.
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                // Each rectangle is rendered whole. Render takes the centre and size from the full
                // selection, not from the rectangle, so the tiles join up.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Per-pixel kernel. It sets up colours and geometry once per call, then, for each pixel in
        /// rect, measures the pixel's rotated, stretched distance from the centre, runs the chosen
        /// pattern and writes the blended result into dst.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {

            // The primary and secondary colours are read from the host once per call.
            ColorBgra PrimaryColor = this.EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = this.EnvironmentParameters.SecondaryColor;


            ColorBgra col;

            // Bounding box of the selection; with no active selection the host reports the whole
            // image. The centre and lamp are both derived from it.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int r, g, b, a;


            // Variables named r, tr, rr and pr hold the blue channel, and b, tb, rb and pb hold
            // red. Every read and the final FromBgra use the same swap, so each channel ends up
            // back where it came from.
            int tr = Amount10.B;
            int tg = Amount10.G;
            int tb = Amount10.R;
            // The tint alpha always comes from the secondary colour, since the stored tint has no
            // alpha.
            int ta = SecondaryColor.A;
            // A black tint means the secondary colour's channels are used instead.
            if (Amount10 == ColorBgra.Black)
            {
                tr = SecondaryColor.B;
                tg = SecondaryColor.G;
                tb = SecondaryColor.R;
            }

            // For spectrum halo, a black tint instead becomes a grey of 175 on every channel,
            // overriding the step above.
            if (Amount10 == ColorBgra.Black && Amount9 == 10)
            {
                tr = 175;
                tg = 175;
                tb = 175;
            }


            // rr..ra hold the secondary colour and pr..pa the primary, in the same swapped channel
            // order as the tint.
            int rr = SecondaryColor.B;
            int rg = SecondaryColor.G;
            int rb = SecondaryColor.R;
            int ra = SecondaryColor.A;
            int pr = PrimaryColor.B;
            int pg = PrimaryColor.G;
            int pb = PrimaryColor.R;
            int pa = PrimaryColor.A;


            // Scratch colours for the two-stage blends. They are declared outside the pixel loops
            // and keep their last values between pixels, but every blend that reads them sets them
            // just before.
            int sr = tr; int ssr = tr; int sg = tg; int ssg = tg; int sbb = tb; int ssbb = tb; int sa = ta; int ssa = ta;


            // Opacity weight and its complement for the final mix. For example, 128 gives about
            // 0.502 and 0.498.
            double AmountOpacity = Amount11 / 255.0;
            double AmountInvert = (1 - AmountOpacity);

            // Angle constants: anginc is 120°, ang23 240°, tpi6 60°, tpi12 30°, ang36 5°, ang5
            // 72°, PI10 18°. tant is tan 60°.
            double topang = Math.PI*2;
            // halfang is 90° and quartang is 45°.
            double halfang = Math.PI*1/2;
            double quartang = Math.PI/4;

            double anginc = topang/3;
            double ang23 = 2*anginc;
            double tpi6 = Math.PI/3;
            double tpi12 = Math.PI/6;
            double ang36 = Math.PI/36;

            double tant = Math.Tan(tpi6);
            // tan30 is about 0.577, the slope of the ±30° spokes in patterns 3 and 4.
            double tan30 = Math.Tan(tpi12);
            double ang5 = topang/5;
            double PI10 = Math.PI/10;


            int AmountX;
            int AmountY;


            // Selection size in pixels. Right and Bottom are exclusive, so these are the width and
            // height.
            int selheight = selection.Bottom - selection.Top;
            int selwidth = selection.Right - selection.Left;


            // Maps −1..1 to −π..π radians.
            double Amount2rad = Amount2 * Math.PI;

            // csin is cos θ and cangcos is sin θ, written as sines and cosines of the
            // complementary angle.
            double tsin2 = Math.Sin(Amount2rad);
            double csin = Math.Sin(halfang - Amount2rad);


            double angcos = Math.Cos(Amount2rad);
            double cangcos = Math.Cos(halfang - Amount2rad);

            // selwidth/2 is whole-number division done before the multiply. Width 801 and offset
            // 0.5 give 400×0.5 = 200 pixels.
            double Center_Offset_X = selwidth / 2 * Amount1.First;
            double Center_Offset_Y = selheight / 2 * Amount1.Second;

            // lamp is the size unit. An 800×600 selection at the default 2 gives 1400×2/200 = 14
            // pixels.
            int lamp = (int)((selwidth + selheight) * Amount8 / 200);

            // Saturn halves the unit, so its planet and ring come out half the size that the same
            // sliders give other patterns.
            if (Amount9 == 5)
            {
                lamp /= 2;
            }

            // Axis weights for the stretched radius. They always sum to 2, and each lies in 0..2.
            double Amount3p = 1+Amount3;
            double Amount3n = 1-Amount3;

            // Radii in pixels: the inner, middle and outer factors times lamp times 1, 2 and 3.
            // With the defaults and lamp 14 they are 28, 56 and 84, each truncated to a whole
            // pixel.
            int Amount4Scaled = (int)(Amount4*lamp);
            int Amount5Scaled = (int)(Amount5*lamp*2);
            int Amount6Scaled = (int)(Amount6*lamp*3);
            // The line width is used as is for pixel bands. Amount7Scaled2 is half of it, used for
            // the inner stripe of two-tone lines.
            double Amount7Scaled = Amount7;
            double Amount7Scaled2 = Amount7Scaled/2;
            // Starts at 1° in radians. The cases reassign it before they use it.
            double Amount7Scaled15 = topang / 360;


            // Centre pixel: the selection centre plus the offset. Left 100, width 800 and offset
            // 0.5 give 100 + 400 + 200 = 700.
            int Amount1X = (int)(((selection.Left + selwidth / 2) + Center_Offset_X));
            int Amount1Y = (int)(((selection.Top + selheight / 2) + Center_Offset_Y));

            // dimension, rads_per_step and Amount7Scaled15 live outside the pixel loops, and each
            // case overwrites them for its own pattern. Every case sets them before its spoke
            // tests, so values left by one pixel don't carry into the next.
            int dimension = 7;
            double rads_per_step = topang / dimension;

            // Visits every pixel of rect, with rows in the outer loop and columns in the inner
            // one.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // Source channels. r holds blue and b holds red, matching the tint swap.
                    col = src[x, y];
                    r = col.B;
                    g = col.G;
                    b = col.R;
                    a = col.A;

                    // The result starts as the source pixel, so a pixel that no branch touches
                    // comes out unchanged.
                    int hr = r;
                    int hg = g;
                    int hb = b;
                    int ha = a;

                    // Offset from the centre. y is negated so that positive values point up.
                    int relativex = x - Amount1X;


                    int relativeynot = -(y - Amount1Y);

                    // Rotates the offset by θ into pattern space and truncates it to whole pixels.
                    // With Amount2 at 0.5 (θ = 90°), a pixel 10 right of centre gets AmountX 0 and
                    // AmountY 10.
                    AmountX = (int)((relativex * angcos) + (-relativeynot * cangcos));
                    AmountY = (int)((relativex * tsin2) + (relativeynot * csin));

                    // Stretched radius that shapes every ring and disc. At Amount3 0.5, AmountX 10
                    // and AmountY 0 give √150, truncated to 12. In the rotated frame, contours are
                    // tall ellipses for positive Amount3 and wide ones for negative.
                    int twarp = (int)(Math.Sqrt((AmountX * AmountX * Amount3p) + (AmountY * AmountY * Amount3n)));
                    // Unstretched radius scaled by √(1−|Amount3|), since both branches weight both
                    // axes by the smaller of the two weights. Only Saturn's planet uses it, which
                    // keeps the planet round while its ring follows twarp. At |Amount3| = 1 it is
                    // 0 everywhere.
                    int dist = (int)(Math.Sqrt((AmountX * AmountX * Amount3p) + (AmountY * AmountY * Amount3p)));
                    if (Amount3 >= 0)
                    {
                        dist = (int)(Math.Sqrt((AmountX * AmountX * Amount3n) + (AmountY * AmountY * Amount3n)));
                    }

                    // Inner-radius ratio: 0 at the centre, just under 1 at the inner radius and
                    // above 1 beyond it. The 0.1 keeps a zero radius from dividing by zero. For
                    // example, twarp 14 over 28.1 gives about 0.498.
                    double mult = twarp / (Amount4Scaled + 0.1);

                    //rainbow
                    double cosmulang1 = Math.Sin(mult*topang+ang23);
                    // Three sines of one angle, 120° apart, completing one cycle per inner radius;
                    // the third equals sin(mult·2π). Their values run −1..1, so blends that use
                    // them can leave 0..255 and rely on the clamp at the end.
                    double cosmulang2 = Math.Sin(mult*topang+anginc);
                    double cosmulang3 = Math.Sin(mult*topang+topang);

                    // Three times mult, so it reaches 1 at a third of the inner radius. Pattern
                    // 8's core uses it.
                    double mult6 = twarp*3 / (Amount4Scaled + 0.1);

                    // The same ratio against the middle radius; mult3 below does the same for the
                    // outer radius.
                    double mult2 = twarp / (Amount5Scaled + 0.1);
                    double mult3 = twarp / (Amount6Scaled + 0.1);
                    // Slope of the pixel's direction and its reciprocal. On an axis one of them
                    // divides by zero and gives ±Infinity. At the centre both are NaN, which fails
                    // every comparison below.
                    double slope1 = (double)AmountY / (double)AmountX;
                    double slope2 = (double)AmountX / (double)AmountY;

                    // Spoke counter shared by the loops in several cases.
                    int qn;
                    // Selects the pattern. An index outside 0..10 matches no case, so the pixel
                    // keeps its source colour.
                    switch (Amount9)
                    {
                        // Water glint: fine spokes in the inner disc, a two-tone diagonal cross
                        // out to the middle radius, a two-tone axis cross out to the outer radius,
                        // and a small core.
                        case 0://water glint

                            if (twarp <= Amount4Scaled)//inner blur
                            {
                                // Half-width of width·π/720 radians, 0.5° at width 2, around each
                                // of 29 evenly spaced directions.
                                Amount7Scaled15 = Amount7Scaled*Math.PI/720;
                                dimension=29;
                                rads_per_step = topang / dimension;
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    // A pixel is on spoke qn when its slope lies between the
                                    // tangents of the spoke angle minus and plus the half-width.
                                    // Because tan repeats every π, each test matches a whole line
                                    // through the centre. The slope2 test adds the same directions
                                    // mirrored across the 45° diagonal.
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                     || (slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        // Two-step blend: secondary to tint by mult, then that
                                        // colour back toward the source by mult. At mult 0.5 the
                                        // result is a quarter secondary, a quarter tint and half
                                        // source; at the centre it is pure secondary.
                                        sr = (int)(rr*(1-mult)+tr*mult);
                                        sg = (int)(rg*(1-mult)+tg*mult);
                                        sbb = (int)(rb*(1-mult)+tb*mult);
                                        sa = (int)(ra*(1-mult)+ta*mult);

                                        hr = (int)(sr*(1-mult)+r*mult);
                                        hg = (int)(sg*(1-mult)+g*mult);
                                        hb = (int)(sbb*(1-mult)+b*mult);
                                        ha = (int)(sa*(1-mult)+a*mult);
                                    }
                                }
                            }

                            if (twarp <= Amount5Scaled)
                            {
                                // The diagonal bands |AmountY − AmountX| ≤ width and |AmountX +
                                // AmountY| ≤ width form an X in the rotated frame. The tint is
                                // strongest at the centre and fades to the current colour at the
                                // middle radius.
                                if ((AmountY <= (AmountX + Amount7Scaled) && AmountY >= (AmountX - Amount7Scaled)) || (AmountX <= (AmountY + Amount7Scaled) && AmountX >= (AmountY - Amount7Scaled)) || (AmountY <= (-AmountX - Amount7Scaled) && AmountY > (-AmountX + Amount7Scaled)) || (AmountX <= (-AmountY + Amount7Scaled) && AmountX >= (-AmountY - Amount7Scaled)))
                                {
                                    hr = (int)(tr*(1-mult2)+hr*mult2);
                                    hg = (int)(tg*(1-mult2)+hg*mult2);
                                    hb = (int)(tb*(1-mult2)+hb*mult2);
                                    ha = (int)(ta*(1-mult2)+ha*mult2);
                                }
                            }

                            //second representation of middle blurring
                            if (twarp <= Amount5Scaled)
                            {
                                // Half-width bands in the secondary colour over the tinted X,
                                // giving each diagonal a two-tone line.
                                if ((AmountY <= (AmountX + Amount7Scaled2) && AmountY >= (AmountX - Amount7Scaled2)) || (AmountX <= (AmountY + Amount7Scaled2) && AmountX >= (AmountY - Amount7Scaled2)) || (AmountY <= (-AmountX - Amount7Scaled2) && AmountY > (-AmountX + Amount7Scaled)) || (AmountX <= (-AmountY + Amount7Scaled2) && AmountX >= (-AmountY - Amount7Scaled2)))
                                {
                                    hr = (int)(rr*(1-mult2)+hr*mult2);
                                    hg = (int)(rg*(1-mult2)+hg*mult2);
                                    hb = (int)(rb*(1-mult2)+hb*mult2);
                                    ha = (int)(ra*(1-mult2)+ha*mult2);
                                }
                            }

                            if (twarp <= Amount6Scaled)
                            {
                                // Pixels within width of either rotated axis form a cross out to
                                // the outer radius, fading by mult3. The next block lays a
                                // half-width secondary stripe over it.
                                if ((AmountX <= (Amount7Scaled)) && (AmountX >= -(Amount7Scaled)) || (AmountY <= (Amount7Scaled)) && (AmountY >= -(Amount7Scaled)))
                                {
                                    hr = (int)(tr*(1-mult3)+hr*mult3);
                                    hg = (int)(tg*(1-mult3)+hg*mult3);
                                    hb = (int)(tb*(1-mult3)+hb*mult3);
                                    ha = (int)(ta*(1-mult3)+ha*mult3);
                                }
                            }
                            if (twarp <= Amount6Scaled)
                            {
                                if ((AmountX <= (Amount7Scaled2)) && (AmountX >= -(Amount7Scaled2)) || (AmountY <= (Amount7Scaled2)) && (AmountY >= -(Amount7Scaled2)))
                                {
                                    hr = (int)(rr*(1-mult3)+hr*mult3);
                                    hg = (int)(rg*(1-mult3)+hg*mult3);
                                    hb = (int)(rb*(1-mult3)+hb*mult3);
                                    ha = (int)(ra*(1-mult3)+ha*mult3);
                                }
                            }

                            // Small core with a radius of twice the width, 4 pixels at width 2. It
                            // is blended like the spokes, but onto the colour built so far.
                            if (twarp <= Amount7Scaled*2)
                            {
                                sr = (int)(rr*(1-mult)+tr*mult);
                                sg = (int)(rg*(1-mult)+tg*mult);
                                sbb = (int)(rb*(1-mult)+tb*mult);
                                sa = (int)(ra*(1-mult)+ta*mult);

                                hr = (int)(sr*(1-mult)+hr*mult);
                                hg = (int)(sg*(1-mult)+hg*mult);
                                hb = (int)(sbb*(1-mult)+hb*mult);
                                ha = (int)(sa*(1-mult)+ha*mult);
                            }

                            break;

                        // Rainbow flare: rainbow spokes in the inner disc, a faint rainbow ring
                        // from the middle to the outer radius, a tinted X and cross, and a small
                        // core.
                        case 1: //rainbow flare

                            // relationr has 0.001 added, so it is never exactly 0. A rainbowfactor
                            // of 0 counts as 1.
                            int rainbowfactor = (Amount5Scaled+Amount6Scaled)/2;
                            double relationr = (double)twarp/(double)Math.Max(rainbowfactor, 1) + 0.001;


                            if (twarp <= Amount4Scaled)
                            {
                                // 11 spokes with a half-width of width·π/360, 1° at width 2.
                                dimension=11;
                                rads_per_step = topang / dimension;
                                Amount7Scaled15 = Amount7Scaled*Math.PI/360;
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                     || (slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        // Rainbow channels: each is the tint plus up to ±128 from
                                        // the three phase-shifted sines, cycling once as mult goes
                                        // from 0 to 1. At mult 0.25 the angle is 90°, so blue gets
                                        // −64, green +128 and red −64.
                                        int cosmulangx = (int)(Math.Sin(mult*topang+anginc)*0x80)+tr;
                                        int cosmulangy = (int)(Math.Sin(mult*topang+0)*0x80)+tg;
                                        int cosmulangz = (int)(Math.Sin(mult*topang+ang23)*0x80)+tb;
                                        sr = (int)(rr*(1-mult)+cosmulangx*mult);
                                        sg = (int)(rg*(1-mult)+cosmulangy*mult);
                                        sbb = (int)(rb*(1-mult)+cosmulangz*mult);
                                        // Alpha is the secondary colour's and is unaffected by the
                                        // rainbow.
                                        sa = ra;

                                        hr = (int)(sr*(1-mult)+r*mult);
                                        hg = (int)(sg*(1-mult)+g*mult);
                                        hb = (int)(sbb*(1-mult)+b*mult);
                                        ha = (int)(sa*(1-mult)+a*mult);
                                    }
                                }
                            }

                            // Ring between the middle and outer radius, drawn along 19 spokes with
                            // a half-width of width·π/1440.
                            if ((twarp <= Amount6Scaled)&&(twarp >= Amount5Scaled))
                            {
                                dimension=19;
                                rads_per_step = topang / dimension;
                                Amount7Scaled15 = Amount7Scaled*halfang/720;
                                // drainbowf is 0 when the middle and outer radii are equal. It then
                                // counts as 1 below, so that one-pixel ring gets full strength.
                                int drainbowf = Amount6Scaled-Amount5Scaled;
                                // rmult2 runs from −0.5 at the middle radius to 0.5 at the outer,
                                // so rmult3 = cos(rmult2·π) is 0 at both edges and 1 mid-ring.
                                // With radii 56 and 84, twarp 70 gives (70−56−14)/28 = 0 and full
                                // strength; twarp 56 gives −0.5 and no strength.
                                double rmult2 = ((double)(twarp-Amount5Scaled-(drainbowf / 2)) / (double)Math.Max(drainbowf, 1));
                                double rmult3 = Math.Cos(rmult2*Math.PI);
                                double rmult4 = (1-rmult3);
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                     || (slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        int cosmulangx = (int)(Math.Sin(mult*topang+anginc)*0x80)+tr;
                                        int cosmulangy = (int)(Math.Sin(mult*topang+0)*0x80)+tg;
                                        int cosmulangz = (int)(Math.Sin(mult*topang+ang23)*0x80)+tb;

                                        sr = (int)(rr*(1-mult2)+cosmulangx*mult2);
                                        sg = (int)(rg*(1-mult2)+cosmulangy*mult2);
                                        sbb = (int)(rb*(1-mult2)+cosmulangz*mult2);
                                        sa = ra;

                                        // Only a sixth of the ring colour reaches the pixel; five
                                        // sixths stay source. r*5/6 is whole-number arithmetic, so
                                        // r = 200 gives 166.
                                        hr = (int)((sr*rmult3 + r*rmult4)/6) + r*5/6;
                                        hg = (int)((sg*rmult3 + g*rmult4)/6) + g*5/6;
                                        hb = (int)((sbb*rmult3 + b*rmult4)/6) + b*5/6;
                                        ha = (int)((sa*rmult3 + a*rmult4)/6) + a*5/6;
                                    }
                                }
                            }


                            if (twarp <= Amount5Scaled)
                            {
                                // Diagonal X out to the middle radius, blended from secondary to
                                // tint and then toward the source by mult2. It starts from r, not
                                // hr, so it replaces any spoke colour on these pixels.
                                if ((AmountY <= (AmountX + Amount7Scaled) && AmountY >= (AmountX - Amount7Scaled)) || (AmountX <= (AmountY + Amount7Scaled) && AmountX >= (AmountY - Amount7Scaled)) || (AmountY <= (-AmountX - Amount7Scaled) && AmountY > (-AmountX + Amount7Scaled)) || (AmountX <= (-AmountY + Amount7Scaled) && AmountX >= (-AmountY - Amount7Scaled)))
                                {
                                    sr = (int)(rr*(1-mult2)+tr*mult2);
                                    sg = (int)(rg*(1-mult2)+tg*mult2);
                                    sbb = (int)(rb*(1-mult2)+tb*mult2);
                                    sa = (int)(ra*(1-mult2)+ta*mult2);

                                    hr = (int)(sr*(1-mult2)+r*mult2);
                                    hg = (int)(sg*(1-mult2)+g*mult2);
                                    hb = (int)(sbb*(1-mult2)+b*mult2);
                                    ha = (int)(sa*(1-mult2)+a*mult2);
                                }
                            }


                            if (twarp <= Amount6Scaled)
                            {
                                // Pixels near either rotated axis out to the outer radius, blended
                                // the same way by mult3. Like the X above, it starts from the
                                // source and replaces earlier results on these pixels.
                                if ((AmountX <= Amount7Scaled) && (AmountX >= -Amount7Scaled) || (AmountY <= Amount7Scaled) && (AmountY >= -Amount7Scaled) || (AmountX <= -Amount7Scaled) && (AmountX >= Amount7Scaled) || (AmountY <= Amount7Scaled) && (AmountY >= -Amount7Scaled))
                                {
                                    sr = (int)(rr*(1-mult3)+tr*mult3);
                                    sg = (int)(rg*(1-mult3)+tg*mult3);
                                    sbb = (int)(rb*(1-mult3)+tb*mult3);
                                    sa = (int)(ra*(1-mult3)+ta*mult3);

                                    hr = (int)(sr*(1-mult3)+r*mult3);
                                    hg = (int)(sg*(1-mult3)+g*mult3);
                                    hb = (int)(sbb*(1-mult3)+b*mult3);
                                    ha = (int)(sa*(1-mult3)+a*mult3);
                                }
                            }


                            // Core with a radius of 3.5 × width, 7 pixels at width 2, going from
                            // secondary toward tint by relationr. With the ring midpoint at 70,
                            // relationr stays under about 0.1 here, so the core is nearly the
                            // secondary colour.
                            if (twarp <= Amount7Scaled2*5+Amount7Scaled)
                            {
                                hr = (int)(rr*(1-relationr)+tr*relationr);
                                hg = (int)(rg*(1-relationr)+tg*relationr);
                                hb = (int)(rb*(1-relationr)+tb*relationr);
                                ha = (int)(ra*(1-relationr)+ta*relationr);
                            }
                            break;

                        // False sun: an outer disc, 11 spokes out to the middle radius, 11 offset
                        // spokes out to half of it, and a core within half the inner radius.
                        case 2://false sun

                            // false_sun_factor is 0 at the centre and 1 at half the inner radius.
                            // Amount4Scaled/2 is integer division, so an inner radius of 0 or 1
                            // makes it 0, and then it counts as 1.
                            double false_sun_factor = (double)twarp/(double)Math.Max(Amount4Scaled/2, 1);
                            // Full outer disc going from secondary through tint to source by
                            // mult3. It starts from the source, so the blocks below overwrite it
                            // where they match.
                            if (twarp <= Amount6Scaled)
                            {
                                sr = (int)(rr*(1-mult3)+tr*mult3);
                                sg = (int)(rg*(1-mult3)+tg*mult3);
                                sbb = (int)(rb*(1-mult3)+tb*mult3);
                                sa = (int)(ra*(1-mult3)+ta*mult3);

                                hr = (int)(sr*(1-mult3)+r*mult3);
                                hg = (int)(sg*(1-mult3)+g*mult3);
                                hb = (int)(sbb*(1-mult3)+b*mult3);
                                ha = (int)(sa*(1-mult3)+a*mult3);
                            }

                            if (twarp <= Amount5Scaled)
                            {
                                dimension = 11;
                                rads_per_step = topang / dimension;
                                Amount7Scaled15 = Amount7Scaled*Math.PI/720;

                                for (int qqn = 0; qqn < dimension; qqn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qqn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qqn * rads_per_step + Amount7Scaled15))
                                     || (slope2 >= Math.Tan(qqn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qqn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        // Three steps: secondary to tint by mult3, then that
                                        // toward the source by mult3, then between the first and
                                        // second by mult2. Near the centre the spoke shows the
                                        // unfaded colour sr, and toward the middle radius the
                                        // faded ssr.
                                        sr = (int)(rr*(1-mult3)+tr*mult3);
                                        sg = (int)(rg*(1-mult3)+tg*mult3);
                                        sbb = (int)(rb*(1-mult3)+tb*mult3);
                                        sa = (int)(ra*(1-mult3)+ta*mult3);

                                        ssr = (int)(sr*(1-mult3)+r*mult3);
                                        ssg = (int)(sg*(1-mult3)+g*mult3);
                                        ssbb = (int)(sbb*(1-mult3)+b*mult3);
                                        ssa = (int)(sa*(1-mult3)+a*mult3);

                                        hr = (int)(sr*(1-mult2)+ssr*mult2);
                                        hg = (int)(sg*(1-mult2)+ssg*mult2);
                                        hb = (int)(sbb*(1-mult2)+ssbb*mult2);
                                        ha = (int)(sa*(1-mult2)+ssa*mult2);
                                    }
                                }
                            }

                            //first projection
                            if (twarp <= Amount5Scaled/2)
                            {
                                dimension = 11;
                                // Offset of π/44 radians, about 4.1°. The slope1 spokes turn one
                                // way and the slope2 spokes the other, so this set sits beside the
                                // previous one.
                                double hexang = Math.PI/(dimension*4);
                                // Half-width of width·π/360, 1° at width 2, which is twice that of
                                // the spokes above.
                                Amount7Scaled15 = Amount7Scaled*Math.PI/360;
                                rads_per_step = topang / dimension;

                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step + hexang - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + hexang + Amount7Scaled15))
                                     || (slope2 >= Math.Tan(qn * rads_per_step - hexang - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step - hexang + Amount7Scaled15))
                                       )
                                    {
                                        sr = (int)(rr*(1-mult3)+tr*mult3);
                                        sg = (int)(rg*(1-mult3)+tg*mult3);
                                        sbb = (int)(rb*(1-mult3)+tb*mult3);
                                        sa = (int)(ra*(1-mult3)+ta*mult3);

                                        ssr = (int)(sr*(1-mult3)+r*mult3);
                                        ssg = (int)(sg*(1-mult3)+g*mult3);
                                        ssbb = (int)(sbb*(1-mult3)+b*mult3);
                                        ssa = (int)(sa*(1-mult3)+a*mult3);

                                        hr = (int)(sr*(1-mult2)+ssr*mult2);
                                        hg = (int)(sg*(1-mult2)+ssg*mult2);
                                        hb = (int)(sbb*(1-mult2)+ssbb*mult2);
                                        ha = (int)(sa*(1-mult2)+ssa*mult2);
                                    }
                                }
                            }

                            //second projection~ middle
                            if (twarp <= Amount4Scaled/2)
                            {
                                // Core blended with the colour built so far (hr), weighted by
                                // false_sun_factor: pure sr at the centre, shifting fully to ssr
                                // at half the inner radius.
                                sr = (int)(rr*(1-mult3)+tr*mult3);
                                sg = (int)(rg*(1-mult3)+tg*mult3);
                                sbb = (int)(rb*(1-mult3)+tb*mult3);
                                sa = (int)(ra*(1-mult3)+ta*mult3);

                                ssr = (int)(sr*(1-mult3)+hr*mult3);
                                ssg = (int)(sg*(1-mult3)+hg*mult3);
                                ssbb = (int)(sbb*(1-mult3)+hb*mult3);
                                ssa = (int)(sa*(1-mult3)+ha*mult3);

                                hr = (int)(sr*(1-false_sun_factor)+ssr*false_sun_factor);
                                hg = (int)(sg*(1-false_sun_factor)+ssg*false_sun_factor);
                                hb = (int)(sbb*(1-false_sun_factor)+ssbb*false_sun_factor);
                                ha = (int)(sa*(1-false_sun_factor)+ssa*false_sun_factor);
                            }
                            break;

                        // Sea urchin: spikes in the inner disc at 15°, 45° and 75° and their
                        // mirrors, six spokes out to the middle radius, and six more out to the
                        // outer radius.
                        case 3://sea urchin
                            if (twarp <= Amount4Scaled)
                            {
                                // Keeps the spike-width division defined at the centre pixel.
                                int divtwarp = twarp;
                                if (divtwarp == 0)
                                {divtwarp = 1;}
                                // The spike half-height grows toward the centre, inversely with
                                // the radius. Inner radius 28 and width 2 give 4 at twarp 14 and 2
                                // at twarp 28.
                                int spikewidth = (int)((Amount4Scaled*Amount7/divtwarp));
                                int spikewidth2 = (int)((Amount4Scaled*Amount7*2)/divtwarp);
                                // The lines sit at 15°, 45° and 75° and are mirrored by -AmountX.
                                // The band is a vertical offset around y = kx, so its thickness
                                // across the line is h/√(1+k²). At k ≈ 3.73 the 75° line would be
                                // about a third as thick as the 45° one, and spikewidth2 doubles its
                                // offset.
                                double di = tpi12/2;
                                if ((( AmountY >= Math.Tan(di)*AmountX-spikewidth)&&(AmountY <= Math.Tan(di)*AmountX+spikewidth))
                                 || (( AmountY >= Math.Tan(quartang)*AmountX-spikewidth)&&(AmountY <= Math.Tan(quartang)*AmountX+spikewidth))
                                 || (( AmountY >= Math.Tan(quartang+tpi12)*AmountX-spikewidth2)&&(AmountY <= Math.Tan(quartang+tpi12)*AmountX+spikewidth2))
                                 || (( AmountY >= Math.Tan(di)*-AmountX-spikewidth)&&(AmountY <= Math.Tan(di)*-AmountX+spikewidth))
                                 || (( AmountY >= Math.Tan(quartang)*-AmountX-spikewidth)&&(AmountY <= Math.Tan(quartang)*-AmountX+spikewidth))
                                 || (( AmountY >= Math.Tan(quartang+tpi12)*-AmountX-spikewidth2)&&(AmountY <= Math.Tan(quartang+tpi12)*-AmountX+spikewidth2))
                                 )
                                {
                                    // Secondary to tint to source, both steps by mult, as in the
                                    // water glint spokes.
                                    sr = (int)(rr*(1-mult)+tr*mult);
                                    sg = (int)(rg*(1-mult)+tg*mult);
                                    sbb = (int)(rb*(1-mult)+tb*mult);
                                    sa = (int)(ra*(1-mult)+ta*mult);

                                    hr = (int)(sr*(1-mult)+r*mult);
                                    hg = (int)(sg*(1-mult)+g*mult);
                                    hb = (int)(sbb*(1-mult)+b*mult);
                                    ha = (int)(sa*(1-mult)+a*mult);
                                }
                            }

                            if (twarp <= Amount5Scaled)
                            {
                                int divtwarp = twarp;
                                if (divtwarp == 0)
                                {divtwarp = 1;}
                                // The lines at ±30° plus the band around
                                // AmountX = 0 give six spokes 60° apart.
                                int hexwidth1 = (int)((Amount5Scaled*Amount7/divtwarp));
                                //hex
                                if (
                                   (( AmountY >= tan30*AmountX-hexwidth1)&&(AmountY <= tan30*AmountX+hexwidth1))
                                || (( AmountY >= tan30*-AmountX-hexwidth1)&&(AmountY <= tan30*-AmountX+hexwidth1))
                                || (( AmountX >= -hexwidth1)&&(AmountX <= hexwidth1))
                                 )
                                {
                                    // The same blend with mult2. It starts from the source, so it
                                    // replaces the inner spikes where they overlap.
                                    sr = (int)(rr*(1-mult2)+tr*mult2);
                                    sg = (int)(rg*(1-mult2)+tg*mult2);
                                    sbb = (int)(rb*(1-mult2)+tb*mult2);
                                    sa = (int)(ra*(1-mult2)+ta*mult2);

                                    hr = (int)(sr*(1-mult2)+r*mult2);
                                    hg = (int)(sg*(1-mult2)+g*mult2);
                                    hb = (int)(sbb*(1-mult2)+b*mult2);
                                    ha = (int)(sa*(1-mult2)+a*mult2);
                                }
                            }
                            // Outer set: the lines at ±60° and a horizontal band give spokes at
                            // 0°, 60° and 120°, between the middle set's 30°, 90° and 150°. The
                            // horizontal band uses half the height because a vertical offset h
                            // around a 60° line is only h/2 thick across it, so all three spokes
                            // come out equally thick.
                            if (twarp <= Amount6Scaled)
                            {
                                int divtwarp = twarp;
                                if (divtwarp == 0)
                                {divtwarp = 1;}
                                // The widths shrink with radius as Amount6Scaled·width/twarp.
                                // Radius 84, width 2 and twarp 42 give 4, with a half-width of 2.
                                int hexwidth = (int)((Amount6Scaled*Amount7Scaled/divtwarp));
                                int halfhexwidth = (int)((Amount6Scaled*Amount7Scaled2/divtwarp));
                                //hex
                                if (
                                   (( AmountY >= tant*AmountX-hexwidth)&&(AmountY <= tant*AmountX+hexwidth))
                                || (( AmountY >= tant*-AmountX-hexwidth)&&(AmountY <= tant*-AmountX+hexwidth))
                                || (( AmountY >= -halfhexwidth)&&(AmountY <= halfhexwidth))
                                 )
                                {
                                    sr = (int)(rr*(1-mult3)+tr*mult3);
                                    sg = (int)(rg*(1-mult3)+tg*mult3);
                                    sbb = (int)(rb*(1-mult3)+tb*mult3);
                                    sa = (int)(ra*(1-mult3)+ta*mult3);

                                    hr = (int)(sr*(1-mult3)+r*mult3);
                                    hg = (int)(sg*(1-mult3)+g*mult3);
                                    hb = (int)(sbb*(1-mult3)+b*mult3);
                                    ha = (int)(sa*(1-mult3)+a*mult3);
                                }
                            }

                            break;

                        // Odd orb: rainbow-coloured six-way spokes out to the outer radius,
                        // rainbow spokes in the inner disc, and rainbow bands out to the middle
                        // radius.
                        case 4://odd orb

                            if ((twarp <= Amount6Scaled)&&(twarp > 0 ))
                            {
                                int divtwarp = twarp;
                                if (divtwarp == 0)
                                {divtwarp = 1;}
                                // The half-height falls to 0 at the outer radius, roughly (outer −
                                // twarp)·width/2; twarp/2 is whole-number division. Radius 84,
                                // width 2 and twarp 20 give 64·2·10/20 = 64 pixels.
                                int hexwidth1a = (int)(((Amount6Scaled-twarp)*Amount7*(twarp/2))/divtwarp);
                                //hex
                                if (
                                   (( AmountY >= tan30*AmountX-hexwidth1a)&&(AmountY <= tan30*AmountX+hexwidth1a))
                                || (( AmountY >= tan30*-AmountX-hexwidth1a)&&(AmountY <= tan30*-AmountX+hexwidth1a))
                                || (( AmountX >= -hexwidth1a)&&(AmountX <= hexwidth1a))
                                 )
                                {
                                    // Each channel blends from secondary to tint by its own sine,
                                    // so the hue shifts with radius. Alpha uses the third sine.
                                    sr = (int)(rr*(1-cosmulang1)+tr*cosmulang1);
                                    sg = (int)(rg*(1-cosmulang2)+tg*cosmulang2);
                                    sbb = (int)(rb*(1-cosmulang3)+tb*cosmulang3);
                                    sa = (int)(ra*(1-cosmulang3)+ta*cosmulang3);

                                    hr = (int)(sr*(1-mult3)+r*mult3);
                                    hg = (int)(sg*(1-mult3)+g*mult3);
                                    hb = (int)(sbb*(1-mult3)+b*mult3);
                                    ha = (int)(sa*(1-mult3)+a*mult3);
                                }
                            }


                            if ((twarp <= Amount4Scaled)&&(twarp > 0 ))
                            {
                                //blur inner
                                dimension=18;
                                rads_per_step = topang / dimension;
                                // The half-width starts at width·π/180, 2° at width 2.
                                // twarp/Amount4Scaled is whole-number division: 0 inside the inner
                                // radius and 1 on it. The twarp > 0 guard above means
                                // Amount4Scaled is at least 1 here.
                                Amount7Scaled15 = Amount7Scaled*Math.PI/180 + twarp/Amount4Scaled*Amount7Scaled;


                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (twarp >0 ) && ( slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                    || (twarp >0 ) && ( slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        sr = (int)(rr*(1-cosmulang1)+tr*cosmulang1);
                                        sg = (int)(rg*(1-cosmulang2)+tg*cosmulang2);
                                        sbb = (int)(rb*(1-cosmulang3)+tb*cosmulang3);
                                        sa = (int)(ra*(1-cosmulang3)+ta*cosmulang3);

                                        // The weights 0.5 and 1.5 don't sum to 1. At mult 0.8 and
                                        // a source of 200, the secondary/tint weight is 0.1 and
                                        // the source gives 240, so spokes brighten toward their
                                        // ends and rely on the final clamp.
                                        hr = (int)(sr*(1-mult)*.5+r*mult*1.5);
                                        hg = (int)(sg*(1-mult)*.5+g*mult*1.5);
                                        hb = (int)(sbb*(1-mult)*.5+b*mult*1.5);
                                        ha = (int)(sa*(1-mult)+a*mult);
                                    }
                                }
                            }


                            // With lamp 14, middle factor 2 and width 2, Amount5Scaled is 56 and
                            // Amount5Scaled·width is 112. At twarp 20, taper is 400/42, truncated
                            // to 9. A taper of 0 near the centre is raised to 1 so the division
                            // below stays defined.
                            if (twarp <= Amount5Scaled)
                            {
                                //blur 1
                                int taper = (int)(twarp*twarp/((Amount7Scaled+1)*lamp)); if (taper==0){taper=1;}
                                // blurwidth narrows as taper grows. With the numbers above it is
                                // (112-20)/9, so 10.
                                int blurwidth = (int)(((Amount5Scaled*Amount7)-twarp)/(taper));

                                if (
                                   (( AmountY >= tan30*AmountX-blurwidth)&&(AmountY <= tan30*AmountX+blurwidth))
                                || (( AmountY >= tan30*-AmountX-blurwidth)&&(AmountY <= tan30*-AmountX+blurwidth))
                                || (( AmountX >= -blurwidth)&&(AmountX <= blurwidth))
                                 )
                                {
                                    sr = (int)(rr*(1-cosmulang1)+tr*cosmulang1);
                                    sg = (int)(rg*(1-cosmulang2)+tg*cosmulang2);
                                    sbb = (int)(rb*(1-cosmulang3)+tb*cosmulang3);
                                    sa = ra;

                                    // The weights 0.8 and 1.2, like those of the inner spokes,
                                    // brighten toward the middle radius. Alpha uses plain weights.
                                    hr = (int)(sr*(1-mult2)*.8+r*mult2*1.2);
                                    hg = (int)(sg*(1-mult2)*.8+g*mult2*1.2);
                                    hb = (int)(sbb*(1-mult2)*.8+b*mult2*1.2);
                                    ha = (int)(sa*(1-mult2)+a*mult2);
                                }
                            }

                            break;

                        // Saturn: a round planet going from secondary to primary inside a banded
                        // ring going from primary to tint. The ring passes behind the planet on
                        // one side and in front on the other.
                        case 5://Saturn

                            // This stops the ring from starting inside the planet. It has to come
                            // before ring_factor, so every pixel gets the clamped value.
                            if (Amount5Scaled < Amount4Scaled)
                            {
                                Amount5Scaled = Amount4Scaled;
                            }
                            // This factor runs from 0 at the middle radius to 1 at the outer
                            // radius. It uses the middle radius clamped above. Equal middle and
                            // outer radii count as 1 apart, so that one-pixel ring is the primary
                            // colour.
                            double ring_factor = (double)(twarp-Amount5Scaled)/(double)Math.Max(Amount6Scaled-Amount5Scaled, 1);
                            // Across the planet disc this runs from 0 at the centre (secondary
                            // colour) to 1 at the inner radius (primary colour). An inner radius of
                            // 0 counts as 1.
                            double planet_factor = (double)dist/(double)Math.Max(Amount4Scaled, 1);
                            // The ring is split by the sign of AmountY (by AmountX in the branch
                            // below, chosen by the sign of Amount3). The first half is drawn
                            // before the planet, which covers it, and the second half after, so it
                            // crosses in front.
                            if (Amount3 < 0)
                            {
                                // twarp % (width+1) skips every (width+1)th radius, so at width 2
                                // the radii 57, 60, 63 and so on stay undrawn and the ring shows
                                // gaps. Below width 1 the divisor is 1, and no ring pixel is
                                // drawn.
                                if (AmountY > 0 && twarp >= Amount5Scaled && twarp <= Amount6Scaled && twarp%(int)(Amount7Scaled+1) > 0)
                                {
                                    // The ring colour runs from primary at the middle radius to
                                    // tint at the outer.
                                    hr = (int)(pr*(1-ring_factor)+tr*ring_factor);
                                    hg = (int)(pg*(1-ring_factor)+tg*ring_factor);
                                    hb = (int)(pb*(1-ring_factor)+tb*ring_factor);
                                    ha = (int)(pa*(1-ring_factor)+ta*ring_factor);
                                }
                                // The planet uses dist, not twarp, so it stays round whatever
                                // Amount3 is.
                                if (dist <= Amount4Scaled)
                                {
                                    hr = (int)(rr*(1-planet_factor)+pr*planet_factor);
                                    hg = (int)(rg*(1-planet_factor)+pg*planet_factor);
                                    hb = (int)(rb*(1-planet_factor)+pb*planet_factor);
                                    ha = (int)(ra*(1-planet_factor)+pa*planet_factor);
                                }
                                if (AmountY <= 0 && twarp >= Amount5Scaled && twarp <= Amount6Scaled && twarp%(int)(Amount7Scaled+1) > 0)
                                {
                                    hr = (int)(pr*(1-ring_factor)+tr*ring_factor);
                                    hg = (int)(pg*(1-ring_factor)+tg*ring_factor);
                                    hb = (int)(pb*(1-ring_factor)+tb*ring_factor);
                                    ha = (int)(pa*(1-ring_factor)+ta*ring_factor);
                                }

                            }
                            if (Amount3 >= 0)
                            {
                                // The same layering, with the ring split by the sign of AmountX.
                                if (AmountX > 0 && twarp >= Amount5Scaled && twarp <= Amount6Scaled && twarp%(int)(Amount7Scaled+1) > 0)
                                {
                                    hr = (int)(pr*(1-ring_factor)+tr*ring_factor);
                                    hg = (int)(pg*(1-ring_factor)+tg*ring_factor);
                                    hb = (int)(pb*(1-ring_factor)+tb*ring_factor);
                                    ha = (int)(pa*(1-ring_factor)+ta*ring_factor);
                                }
                                if (dist <= Amount4Scaled)
                                {
                                    hr = (int)(rr*(1-planet_factor)+pr*planet_factor);
                                    hg = (int)(rg*(1-planet_factor)+pg*planet_factor);
                                    hb = (int)(rb*(1-planet_factor)+pb*planet_factor);
                                    ha = (int)(ra*(1-planet_factor)+pa*planet_factor);
                                }
                                if (AmountX <= 0 && twarp >= Amount5Scaled && twarp <= Amount6Scaled && twarp%(int)(Amount7Scaled+1) > 0)
                                {
                                    hr = (int)(pr*(1-ring_factor)+tr*ring_factor);
                                    hg = (int)(pg*(1-ring_factor)+tg*ring_factor);
                                    hb = (int)(pb*(1-ring_factor)+tb*ring_factor);
                                    ha = (int)(pa*(1-ring_factor)+ta*ring_factor);
                                }
                            }

                            break;

                        // TNT: 13 rainbow bands out to the middle radius, and a four-ray cross out
                        // to the outer radius that fades at its edges.
                        case 6://TNT

                            dimension = 13;

                            int layers, quadlayers;
                            rads_per_step = topang / dimension;
                            Amount7Scaled15 = Amount7Scaled*Math.PI/180;
                            // cosh is even, so the sign of each slope is dropped; it is also
                            // increasing for positive arguments. Comparing against cosh of a step
                            // plus or minus the half-width therefore matches |slope| near a
                            // multiple of 2π/13. The bands are evenly spaced in slope rather than
                            // in angle, so they crowd together as the slope grows.
                            double dxant2 = Math.Cosh(slope2);
                            double dyant2 = Math.Cosh(slope1);


                            for (layers = 0; layers < dimension; layers++)
                            {
                                if (twarp <= Amount5Scaled)
                                {
                                    if ((dxant2 >= Math.Cosh(layers * rads_per_step - Amount7Scaled15) && dxant2 <= Math.Cosh(layers * rads_per_step + Amount7Scaled15)) || ( dyant2 >= Math.Cosh(layers * rads_per_step - Amount7Scaled15) && dyant2 <= Math.Cosh(layers * rads_per_step + Amount7Scaled15)))
                                    {
                                        // Rainbow colour by the three sines. Alpha stays the
                                        // secondary colour's, and the pixel then fades toward the
                                        // source by mult2.
                                        sr = (int)(rr*(1-cosmulang1)+tr*cosmulang1);
                                        sg = (int)(rg*(1-cosmulang2)+tg*cosmulang2);
                                        sbb = (int)(rb*(1-cosmulang3)+tb*cosmulang3);
                                        sa = ra;

                                        hr = (int)(sr*(1-mult2)+r*mult2);
                                        hg = (int)(sg*(1-mult2)+g*mult2);
                                        hb = (int)(sbb*(1-mult2)+b*mult2);
                                        ha = (int)(sa*(1-mult2)+a*mult2);
                                    }
                                }
                            }


                            for (quadlayers = 0; quadlayers <= 4; quadlayers++)
                            {
                                // Folding |AmountY| maps the lower half onto the upper, so the
                                // angle runs 0..π. Spokes at 0, π/2 and π become rays along +X, ±Y
                                // and −X.
                                double foldedangle = Math.Atan2(Math.Abs(AmountY),AmountX);
                                Amount7Scaled15 = Amount7Scaled*Math.PI/20;
                                double Amount7S15more = Amount7Scaled15*0.25;
                                // quadafin is 0 on the spoke's centre line and 1 at its edge, so
                                // the spoke fades into the source. Example with width 2: π/10*0.25
                                // gives a half-width of about 0.0785 rad (4.5°). Width 0 leaves the
                                // centre line alone, and the floor of 1e-9 keeps 0/0 off it.
                                double quadafin = Math.Abs(((foldedangle - halfang*quadlayers)/Math.Max(Amount7S15more, 1e-9)));
                                // The blend runs from secondary to tint by the rainbow sines and
                                // then toward the source by mult3. It then fades to the source
                                // across the band by quadafin.
                                if ((twarp <= Amount6Scaled)&&(foldedangle >= (quadlayers * halfang)-Amount7S15more)&&(foldedangle <= (quadlayers * halfang)+Amount7S15more))
                                {
                                    sr = (int)(rr*(1-cosmulang1)+tr*cosmulang1);
                                    sg = (int)(rg*(1-cosmulang2)+tg*cosmulang2);
                                    sbb = (int)(rb*(1-cosmulang3)+tb*cosmulang3);
                                    sa = (int)(ra*(1-cosmulang3)+ta*cosmulang3);

                                    ssr = (int)(sr*(1-mult3)+r*mult3);
                                    ssg = (int)(sg*(1-mult3)+g*mult3);
                                    ssbb = (int)(sbb*(1-mult3)+b*mult3);
                                    ssa = (int)(sa*(1-mult3)+a*mult3);

                                    hr = (int)(r*quadafin+ssr*(1-quadafin));
                                    hg = (int)(g*quadafin+ssg*(1-quadafin));
                                    hb = (int)(b*quadafin+ssbb*(1-quadafin));
                                    ha = (int)(a*quadafin+ssa*(1-quadafin));
                                }
                            }

                            break;


                        // Hard hex sun: a tinted inner disc, six hard spokes out to the outer
                        // radius, 37 fine spokes in the inner disc, and a six-ray star out to the
                        // middle radius.
                        case 7://hard hex sun

                            if (twarp <= Amount4Scaled)
                            {
                                // When the outer radius is smaller than the inner one, mult3
                                // exceeds 1 inside the inner disc: outer 20, inner 28 and twarp 25
                                // give 25/20.1 ≈ 1.24. mult takes its place; mult3 is declared per
                                // pixel, so the change ends with this pixel.
                                if ((Amount6Scaled < Amount4Scaled)) //flat rings
                                {
                                    mult3 = mult;
                                }
                                sr = (int)(rr*(1-mult3)+tr*mult3);
                                sg = (int)(rg*(1-mult3)+tg*mult3);
                                sbb = (int)(rb*(1-mult3)+tb*mult3);
                                sa = (int)(ra*(1-mult3)+ta*mult3);

                                hr = (int)(sr*(1-mult)+r*mult);
                                hg = (int)(sg*(1-mult)+g*mult);
                                hb = (int)(sbb*(1-mult)+b*mult);
                                ha = (int)(sa*(1-mult)+a*mult);
                            }

                            if (twarp <= Amount6Scaled)
                            {
                                // Half-width of 5° per unit of width, 10° at width 2.
                                Amount7Scaled15 = ang36*Amount7Scaled;

                                // Each clause holds on only one side of the centre, because
                                // multiplying by a negative coordinate flips its bounds. Together
                                // the six clauses give wedges centred on 30°, 90°, 150°, 210°,
                                // 270° and 330°.
                                if (( AmountY >= Math.Tan(tpi12 - Amount7Scaled15)*AmountX && AmountY <= Math.Tan(tpi12 + Amount7Scaled15)*AmountX)
                                    || (-AmountY <= Math.Tan(tpi12 - Amount7Scaled15)*AmountX && -AmountY >= Math.Tan(tpi12 + Amount7Scaled15)*AmountX)
                                    || ( AmountY >= Math.Tan(-tpi12 - Amount7Scaled15)*AmountX && AmountY <= Math.Tan(-tpi12 + Amount7Scaled15)*AmountX)
                                    || (-AmountY <= Math.Tan(-tpi12 - Amount7Scaled15)*AmountX && -AmountY >= Math.Tan(-tpi12 + Amount7Scaled15)*AmountX)
                                    || ( AmountX >= Math.Tan(0 - Amount7Scaled15)*AmountY && AmountX <= Math.Tan(0 + Amount7Scaled15)*AmountY)
                                    || (-AmountX <= Math.Tan(0 - Amount7Scaled15)*AmountY && -AmountX >= Math.Tan(0 + Amount7Scaled15)*AmountY)
                                    )
                                {
                                    sr = (int)(rr*(1-mult3)+tr*mult3);
                                    sg = (int)(rg*(1-mult3)+tg*mult3);
                                    sbb = (int)(rb*(1-mult3)+tb*mult3);
                                    sa = (int)(ra*(1-mult3)+ta*mult3);

                                    // Starts from the source, so these spokes replace the disc
                                    // colour where they cross it.
                                    hr = (int)(sr*(1-mult3)+r*mult3);
                                    hg = (int)(sg*(1-mult3)+g*mult3);
                                    hb = (int)(sbb*(1-mult3)+b*mult3);
                                    ha = (int)(sa*(1-mult3)+a*mult3);
                                }
                            }

                            if (twarp <= Amount4Scaled)
                            {
                                // 37 fine spokes with a half-width of width·π/720, blended onto
                                // the colour built so far rather than onto the source.
                                dimension=37;
                                rads_per_step = topang / dimension;
                                Amount7Scaled15 = Amount7Scaled*Math.PI/720;
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                    || (slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        sr = (int)(rr*(1-mult)+tr*mult);
                                        sg = (int)(rg*(1-mult)+tg*mult);
                                        sbb = (int)(rb*(1-mult)+tb*mult);
                                        sa = (int)(ra*(1-mult)+ta*mult);

                                        hr = (int)(sr*(1-mult)+hr*mult);
                                        hg = (int)(sg*(1-mult)+hg*mult);
                                        hb = (int)(sbb*(1-mult)+hb*mult);
                                        ha = (int)(sa*(1-mult)+ha*mult);
                                    }
                                }
                            }

                            if (twarp <= Amount5Scaled)
                            {
                                // Three steps at 0°, 120° and 240°, whose tangents give lines at
                                // 0°, 60° and 120°: a six-ray star. Only slope1 is tested here,
                                // with a half-width of width·π/60, 6° at width 2.
                                dimension=3;
                                rads_per_step = topang / dimension;
                                Amount7Scaled15 = Amount7Scaled*Math.PI/60;
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                    {
                                        sr = (int)(rr*(1-mult2)+tr*mult2);
                                        sg = (int)(rg*(1-mult2)+tg*mult2);
                                        sbb = (int)(rb*(1-mult2)+tb*mult2);
                                        sa = (int)(ra*(1-mult2)+ta*mult2);

                                        hr = (int)(sr*(1-mult2)+hr*mult2);
                                        hg = (int)(sg*(1-mult2)+hg*mult2);
                                        hb = (int)(sbb*(1-mult2)+hb*mult2);
                                        ha = (int)(sa*(1-mult2)+ha*mult2);
                                    }
                                }
                            }

                            break;

                        // 6 way mist: three layers of soft rays centred on 30° + 60°·jj, widest
                        // and shortest at the inner radius, plus a core.
                        case 8://6 way mist
                            // jj from −1 to 3 gives centres from −30° to 210° in 60° steps. The
                            // folded angle lies in 0..π, and its rays at 30°, 90° and 150° mirror
                            // into six.
                            for (int jj = -1; jj <= 3; jj++)
                            {
                                double foldedangle = Math.Atan2(Math.Abs(AmountY),AmountX);
                                Amount7Scaled15 = Amount7Scaled*Math.PI/20;
                                double Amount7S15more = Amount7Scaled15*0.5;
                                double Amount7S15more2 = Amount7Scaled15*0.25;
                                // Each radius gets its own band width. The outer layer uses a
                                // quarter of Amount7Scaled15, the middle layer half, and the inner
                                // layer all of it, so the rays widen toward the centre. At width 0,
                                // the floor of 1e-9 keeps 0/0 off the centre lines.
                                double quadafin = Math.Abs(((foldedangle - tpi12 - tpi6*jj)/Math.Max(Amount7Scaled15, 1e-9)));
                                double quadafin2 = Math.Abs(((foldedangle - tpi12 - tpi6*jj)/Math.Max(Amount7S15more, 1e-9)));
                                double quadafin3 = Math.Abs(((foldedangle - tpi12 - tpi6*jj)/Math.Max(Amount7S15more2, 1e-9)));
                                // Outer layer: secondary to tint by mult3, then toward the source
                                // by mult3, then faded across the band by quadafin3. It is solid
                                // on the centre line and source at the edge.
                                if ((twarp <= Amount6Scaled)&&(foldedangle >= (jj * tpi6)+tpi12-Amount7S15more2)&&(foldedangle <= (jj * tpi6)+tpi12+Amount7S15more2))
                                {
                                    sr = (int)(rr*(1-mult3)+tr*mult3);
                                    sg = (int)(rg*(1-mult3)+tg*mult3);
                                    sbb = (int)(rb*(1-mult3)+tb*mult3);
                                    sa = (int)(ra*(1-mult3)+ta*mult3);

                                    ssr = (int)(sr*(1-mult3)+r*mult3);
                                    ssg = (int)(sg*(1-mult3)+g*mult3);
                                    ssbb = (int)(sbb*(1-mult3)+b*mult3);
                                    ssa = (int)(sa*(1-mult3)+a*mult3);

                                    hr = (int)(r*quadafin3+ssr*(1-quadafin3));
                                    hg = (int)(g*quadafin3+ssg*(1-quadafin3));
                                    hb = (int)(b*quadafin3+ssbb*(1-quadafin3));
                                    ha = (int)(a*quadafin3+ssa*(1-quadafin3));
                                }

                                // The middle layer blends onto the colour built so far, so it adds
                                // to the outer layer instead of replacing it. The inner layer
                                // below does the same using mult.
                                if ((twarp <= Amount5Scaled)&&(foldedangle >= (jj * tpi6)+tpi12-Amount7S15more)&&(foldedangle <= (jj * tpi6)+tpi12+Amount7S15more))
                                {
                                    sr = (int)(rr*(1-mult2)+tr*mult2);
                                    sg = (int)(rg*(1-mult2)+tg*mult2);
                                    sbb = (int)(rb*(1-mult2)+tb*mult2);
                                    sa = (int)(ra*(1-mult2)+ta*mult2);

                                    ssr = (int)(sr*(1-mult2)+hr*mult2);
                                    ssg = (int)(sg*(1-mult2)+hg*mult2);
                                    ssbb = (int)(sbb*(1-mult2)+hb*mult2);
                                    ssa = (int)(sa*(1-mult2)+ha*mult2);

                                    hr = (int)(hr*quadafin2+ssr*(1-quadafin2));
                                    hg = (int)(hg*quadafin2+ssg*(1-quadafin2));
                                    hb = (int)(hb*quadafin2+ssbb*(1-quadafin2));
                                    ha = (int)(ha*quadafin2+ssa*(1-quadafin2));
                                }


                                if ((twarp <= Amount4Scaled)&&(foldedangle >= (jj * tpi6)+tpi12-Amount7Scaled15)&&(foldedangle <= (jj * tpi6)+tpi12+Amount7Scaled15))
                                {
                                    sr = (int)(rr*(1-mult)+tr*mult);
                                    sg = (int)(rg*(1-mult)+tg*mult);
                                    sbb = (int)(rb*(1-mult)+tb*mult);
                                    sa = (int)(ra*(1-mult)+ta*mult);

                                    ssr = (int)(sr*(1-mult)+hr*mult);
                                    ssg = (int)(sg*(1-mult)+hg*mult);
                                    ssbb = (int)(sbb*(1-mult)+hb*mult);
                                    ssa = (int)(sa*(1-mult)+ha*mult);

                                    hr = (int)(hr*quadafin+ssr*(1-quadafin));
                                    hg = (int)(hg*quadafin+ssg*(1-quadafin));
                                    hb = (int)(hb*quadafin+ssbb*(1-quadafin));
                                    ha = (int)(ha*quadafin+ssa*(1-quadafin));
                                }
                            }

                            // Core within a third of the inner radius, 9 pixels for radius 28.
                            // mult6 at twarp 9 is 27/28.1 ≈ 0.96, so at its edge the core fades
                            // almost fully to the colour underneath.
                            if ((twarp <= Amount4Scaled/3))
                            {
                                sr = (int)(rr*(1-mult)+tr*mult);
                                sg = (int)(rg*(1-mult)+tg*mult);
                                sbb = (int)(rb*(1-mult)+tb*mult);
                                sa = (int)(ra*(1-mult)+ta*mult);

                                hr = (int)(sr*(1-mult6)+hr*mult6);
                                hg = (int)(sg*(1-mult6)+hg*mult6);
                                hb = (int)(sbb*(1-mult6)+hb*mult6);
                                ha = (int)(sa*(1-mult6)+ha*mult6);
                            }

                            break;

                        // Venus: five soft rays 72° apart out to the outer radius, tapering rays
                        // out to the middle radius, and a tinted inner disc.
                        case 9://Venus
                            // Folding |AmountX| maps the left half onto the right, so the angle
                            // lies in −90°..90°. The centres 18° + 72°·jh that fall in that range
                            // mirror into rays at 18°, 90°, 162°, 234° and 306°.
                            for (int jh = -2; jh < 3; jh++)
                            {
                                double foldedangle = Math.Atan2(AmountY,Math.Abs(AmountX));
                                Amount7Scaled15 = Amount7Scaled*Math.PI/180;
                                // 0 on the ray's centre line and 1 at its edge, with a half-width
                                // of width·π/180, 2° at width 2. The 1e-9 floor keeps 0/0 off the
                                // centre line at width 0.
                                double anot17 =  Math.Abs((foldedangle - PI10 - ang5*jh)/Math.Max(Amount7Scaled15, 1e-9));

                                if ((twarp <= Amount6Scaled)&&(foldedangle >= (jh * ang5)+PI10-Amount7Scaled15)&&(foldedangle <= (jh * ang5)+PI10+Amount7Scaled15))
                                {
                                    sr = (int)(rr*(1-mult3)+tr*mult3);
                                    sg = (int)(rg*(1-mult3)+tg*mult3);
                                    sbb = (int)(rb*(1-mult3)+tb*mult3);
                                    sa = (int)(ra*(1-mult3)+ta*mult3);

                                    ssr = (int)(sr*(1-mult3)+r*mult3);
                                    ssg = (int)(sg*(1-mult3)+g*mult3);
                                    ssbb = (int)(sbb*(1-mult3)+b*mult3);
                                    ssa = (int)(sa*(1-mult3)+a*mult3);

                                    // Fades from the full ray colour on the centre line to the
                                    // source at the edge.
                                    hr = (int)(r*anot17+ssr*(1-anot17));
                                    hg = (int)(g*anot17+ssg*(1-anot17));
                                    hb = (int)(b*anot17+ssbb*(1-anot17));
                                    ha = (int)(a*anot17+ssa*(1-anot17));
                                }
                            }


                            if (twarp <= Amount5Scaled)
                            {
                                for (int jj = -2; jj < 3; jj++)
                                {
                                    double foldedangle = Math.Atan2(AmountY,Math.Abs(AmountX));
                                    Amount7Scaled15 = Amount7Scaled*Math.PI/9;
                                    double anot27 = (1-mult2) * Amount7Scaled15;
                                    // The ray half-width is the cube of (1 − mult2)·width·π/9, so
                                    // the rays taper quickly. At width 2 it is about 0.34 rad
                                    // (19.5°) at the centre and 0.042 rad (2.4°) at half the
                                    // middle radius.
                                    double raywidth = (anot27*anot27*anot27);
                                    double ba = Math.Abs(foldedangle - ((jj * ang5) + PI10));
                                    // (ba+raywidth)-(ba-raywidth) equals 2*raywidth, so fab runs from
                                    // 0 on the ray centre to 0.5 at the band edge. At width 0,
                                    // the floor of 1e-9 keeps 0/0 off the ray centre.
                                    double vb = (ba+raywidth-(ba-raywidth));
                                    double fab = (ba/Math.Max(vb, 1e-9));

                                    if ((foldedangle >= (jj * ang5)+PI10-raywidth)&&(foldedangle <= (jj * ang5)+PI10+raywidth))
                                    {
                                        sr = (int)(rr*(1-mult3)+tr*mult3);
                                        sg = (int)(rg*(1-mult3)+tg*mult3);
                                        sbb = (int)(rb*(1-mult3)+tb*mult3);
                                        sa = (int)(ra*(1-mult3)+ta*mult3);

                                        // Blends onto the colour built so far, most strongly near
                                        // the ray centre, where fab is near 0.
                                        ssr = (int)(sr*(1-mult2)+hr*mult2);
                                        ssg = (int)(sg*(1-mult2)+hg*mult2);
                                        ssbb = (int)(sbb*(1-mult2)+hb*mult2);
                                        ssa = (int)(sa*(1-mult2)+ha*mult2);

                                        hr = (int)(ssr*(1-fab) + hr*fab);
                                        hg = (int)(ssg*(1-fab) + hg*fab);
                                        hb = (int)(ssbb*(1-fab) + hb*fab);
                                        ha = (int)(ssa*(1-fab) + ha*fab);
                                    }
                                }
                            }

                            if (twarp <= Amount4Scaled)
                            {
                                // The same flat-ring swap as in the hard hex sun. This disc blends
                                // onto the colour built so far, so the rays stay visible through
                                // it.
                                if (Amount6Scaled < Amount4Scaled)
                                {
                                    mult3 = mult;
                                }
                                sr = (int)(rr*(1-mult3)+tr*mult3);
                                sg = (int)(rg*(1-mult3)+tg*mult3);
                                sbb = (int)(rb*(1-mult3)+tb*mult3);
                                sa = (int)(ra*(1-mult3)+ta*mult3);

                                hr = (int)(sr*(1-mult)+hr*mult);
                                hg = (int)(sg*(1-mult)+hg*mult);
                                hb = (int)(sbb*(1-mult)+hb*mult);
                                ha = (int)(sa*(1-mult)+ha*mult);
                            }

                            break;


                        // Spectrum halo: a rainbow ring between the middle and outer radius on 31
                        // spokes, at full strength rather than the sixth used by the rainbow
                        // flare.
                        case 10://spectrum halo
                            if ((twarp <= Amount6Scaled)&&(twarp >= Amount5Scaled))
                            {
                                dimension=31;
                                rads_per_step = topang / dimension;
                                // Half-width of width·π/1440. rmult3 fades the ring at both edges,
                                // as in the rainbow flare.
                                Amount7Scaled15 = Amount7Scaled*halfang/720;
                                int drainbowf = Amount6Scaled-Amount5Scaled;
                                double rmult2 = ((double)(twarp-Amount5Scaled-(drainbowf / 2)) / (double)Math.Max(drainbowf, 1));
                                double rmult3 = Math.Cos(rmult2*Math.PI);
                                double rmult4 = (1-rmult3);
                                for (qn = 0; qn < dimension; qn++)
                                {
                                    if (
                                     (slope1 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope1 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                    || (slope2 >= Math.Tan(qn * rads_per_step - Amount7Scaled15) && slope2 <= Math.Tan(qn * rads_per_step + Amount7Scaled15))
                                       )
                                    {
                                        // Rainbow offsets around the tint, which for a black tint
                                        // is the grey 175 set at the top.
                                        int cosmulangx = (int)(Math.Sin(mult*topang+anginc)*0x80)+tr;
                                        int cosmulangy = (int)(Math.Sin(mult*topang+0)*0x80)+tg;
                                        int cosmulangz = (int)(Math.Sin(mult*topang+ang23)*0x80)+tb;

                                        sr = (int)(rr*(1-mult2)+cosmulangx*mult2);
                                        sg = (int)(rg*(1-mult2)+cosmulangy*mult2);
                                        sbb = (int)(rb*(1-mult2)+cosmulangz*mult2);
                                        sa = ra;

                                        hr = (int)(sr*rmult3 + r*rmult4);
                                        hg = (int)(sg*rmult3 + g*rmult4);
                                        hb = (int)(sbb*rmult3 + b*rmult4);
                                        ha = (int)(sa*rmult3 + a*rmult4);
                                    }
                                }
                            }

                            break;
                    }

                    // Opacity mix of effect and source. At opacity 128, an effect value of 255
                    // over a source of 0 gives about 128.
                    r = (int)(hr * AmountOpacity + r * AmountInvert);
                    g = (int)(hg * AmountOpacity + g * AmountInvert);
                    b = (int)(hb * AmountOpacity + b * AmountInvert);
                    a = (int)(ha * AmountOpacity + a * AmountInvert);

                    // Clamps each channel to 0..255, absorbing the out-of-range values from the
                    // sine offsets and the weights above 1. r goes into the blue slot, undoing the
                    // swap made on reading.
                    col = ColorBgra.FromBgra(Int32Util.ClampToByte(r), Int32Util.ClampToByte(g), Int32Util.ClampToByte(b), Int32Util.ClampToByte(a));
                    // Writes only pixels inside rect.
                    dst[x, y] = col;
                }
            }
        }

    }
}
