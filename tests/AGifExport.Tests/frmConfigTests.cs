/*
 * Each test builds a CONFIG on its own stack and passes its address to frmConfig. It then shows
 * the form so Load fills the controls from the record. It drives the controls and buttons, and
 * checks the record afterwards. The record is only read after the using block has disposed the
 * form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AGifExport;
using Xunit;

namespace AGifExport.Tests
{
    /// <summary>
    /// Opens the dialog on a record the way the exporter does and works it through its controls.
    /// </summary>
    public unsafe class frmConfigTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // The false flag searches only the form's direct children. A missing name makes the
            // [0] index throw, which fails the test.
            return (T)form.Controls.Find(name, false)[0];
        }

        private static Byte[] Bytes(CONFIG* config)
        {
            Byte[] bytes = new Byte[sizeof(CONFIG)];
            // Copies all sizeof(CONFIG) bytes, padding included, so any write anywhere in the
            // record shows up in a comparison.
            Marshal.Copy((IntPtr)config, bytes, 0, bytes.Length);
            return bytes;
        }

        private static CONFIG Record()
        {
            // Each field gets a distinct value, so a field read from or written to the wrong place
            // shows up. For example, dither 13 must come out as combo index 13.
            return new CONFIG
            {
                droplocal = 1, adaptive = 0, transp = 1, fps = 7, loop = 5, colorlimit = 100,
                fuzz = 10, r = 10, g = 20, b = 30, a = 40, dither = 13
            };
        }

        [Fact]
        public void LoadShowsEveryFieldOfTheRecord()
        {
            CONFIG config = Record();
            using (frmConfig form = new frmConfig(&config))
            {
                // Show raises Load, which is where the controls are filled from the record.
                form.Show();
                Assert.Equal(7m, Find<NumericUpDown>(form, "numfps").Value);
                Assert.Equal(5m, Find<NumericUpDown>(form, "numloop").Value);
                Assert.Equal(100m, Find<NumericUpDown>(form, "numcolor").Value);
                Assert.Equal(10m, Find<NumericUpDown>(form, "numfuzz").Value);
                Assert.Equal(13, Find<ComboBox>(form, "cbDitherMethod").SelectedIndex);
                Assert.True(Find<CheckBox>(form, "cbDropLocal").Checked);
                Assert.False(Find<CheckBox>(form, "cbAdaptive").Checked);
                Assert.True(Find<CheckBox>(form, "cbMakeTransp").Checked);
                // The colour is assembled as alpha 40, red 10, green 20, blue 30. ToArgb is
                // compared because Color equality also weighs how the colour was made, not just
                // its channels.
                Assert.Equal(Color.FromArgb(40, 10, 20, 30).ToArgb(), Find<Button>(form, "btnColorSelect").ForeColor.ToArgb());
            }
        }

        [Fact]
        public void OkWritesEveryFieldBack()
        {
            CONFIG config = Record();
            using (frmConfig form = new frmConfig(&config))
            {
                form.Show();
                Find<NumericUpDown>(form, "numfps").Value = 30;
                Find<NumericUpDown>(form, "numloop").Value = 99;
                Find<NumericUpDown>(form, "numcolor").Value = 4;
                Find<NumericUpDown>(form, "numfuzz").Value = 50;
                Find<ComboBox>(form, "cbDitherMethod").SelectedIndex = -1;
                Find<CheckBox>(form, "cbDropLocal").Checked = false;
                Find<CheckBox>(form, "cbAdaptive").Checked = true;
                Find<CheckBox>(form, "cbMakeTransp").Checked = false;
                // The record is zeroed before OK, so each asserted value must be written by OK. r,
                // g, b and a still come back as 10, 20, 30 and 40, so the colour comes from the
                // form's own state rather than being reread from the record.
                config = new CONFIG();
                Find<Button>(form, "btnOK").PerformClick();
            }
            Assert.Equal(new Byte[] { 0, 1, 0 }, new Byte[] { config.droplocal, config.adaptive, config.transp });
            Assert.Equal(new Int32[] { 30, 99, 4, 50, -1 }, new Int32[] { config.fps, config.loop, config.colorlimit, config.fuzz, config.dither });
            Assert.Equal(new Byte[] { 10, 20, 30, 40 }, new Byte[] { config.r, config.g, config.b, config.a });
        }

        [Fact]
        public void CancelLeavesTheRecordAsItWas()
        {
            CONFIG config = Record();
            Byte[] before = Bytes(&config);
            using (frmConfig form = new frmConfig(&config))
            {
                form.Show();
                Find<NumericUpDown>(form, "numfps").Value = 30;
                // Cancel follows a changed control, so the byte comparison shows the change never
                // reaches the record.
                Find<Button>(form, "btnCancel").PerformClick();
            }
            Assert.Equal(before, Bytes(&config));
        }

        [Theory]
        [InlineData("btnDefault", 2, 128, 3, Dither_Method.FloydIM, false, true)]
        [InlineData("btnRichColor", 3, 256, 3, Dither_Method.Stucki, true, false)]
        [InlineData("btnHC", 2, 256, 5, Dither_Method.imo33, true, true)]
        public void PresetSetsItsValues(string button, Int32 fps, Int32 colorlimit, Int32 fuzz, Dither_Method dither, bool adaptive, bool droplocal)
        {
            CONFIG config = Record();
            // The checked flags are set opposite to what the preset should give, so an equal
            // result proves the preset set them.
            config.adaptive = Convert.ToByte(!adaptive);
            config.droplocal = Convert.ToByte(!droplocal);
            using (frmConfig form = new frmConfig(&config))
            {
                form.Show();
                Find<Button>(form, button).PerformClick();
                // OK is clicked so the preset's control values reach the record by the same path
                // as in OkWritesEveryFieldBack.
                Find<Button>(form, "btnOK").PerformClick();
            }
            // Every preset puts loop at 0, replacing the record's 5.
            Assert.Equal(new Int32[] { fps, 0, colorlimit, fuzz }, new Int32[] { config.fps, config.loop, config.colorlimit, config.fuzz });
            Assert.Equal(dither, (Dither_Method)config.dither);
            Assert.Equal(new Byte[] { Convert.ToByte(adaptive), Convert.ToByte(droplocal) }, new Byte[] { config.adaptive, config.droplocal });
            // No preset touches transparency or the colour, so the record's values survive.
            Assert.Equal(new Byte[] { 1, 10, 20, 30, 40 }, new Byte[] { config.transp, config.r, config.g, config.b, config.a });
        }
    }
}
