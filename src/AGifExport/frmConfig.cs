/*
 * Lets the user edit a caller-owned CONFIG block through a raw pointer given to the constructor.
 * On Load the form reads ints at byte offsets 4, 8, 12, 16 and 24, flag bytes at 0, 1 and 2, and
 * color bytes 20–23 into its controls. OK writes the same offsets back and closes. Cancel closes
 * without writing. Preset buttons and the color picker change only the controls, so nothing
 * reaches CONFIG until OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace AGifExport
{
    public unsafe class frmConfig : Form
    {
        /// <summary>
        /// Memory owned by the caller and used as-is. Layout read here: byte 0 is drop-local, byte
        /// 1 is adaptive, byte 2 is the transparency flag, int at 4 is fps, int at 8 is loop, int
        /// at 12 is color limit, int at 16 is fuzz, bytes 20–23 are R, G, B, A, and the int at 24
        /// is the dither index.
        /// </summary>
        private unsafe CONFIG* iConfig;
        /// <summary>
        /// The pointer is only stored and is first read in Load, so the block must be filled before
        /// the form is shown and stay valid until it closes.
        /// </summary>
        public unsafe frmConfig(CONFIG* data)
        {
            this.InitializeComponent();
            this.iConfig = data;
        }
        private NumericUpDown numfps;

        private Label lblfps;

        private Label lblloop;

        private Label lblDitherMethod;

        private Label lblColorLimit;

        private Label lblFuzz;

        private NumericUpDown numloop;

        private ComboBox cbDitherMethod;

        private NumericUpDown numcolor;

        private NumericUpDown numfuzz;

        private Button btnOK;

        private Button btnCancel;

        private Label label1;

        private CheckBox cbDropLocal;

        private CheckBox cbAdaptive;

        private Button btnDefault;

        private Button btnRichColor;

        private Button btnHC;

        private CheckBox cbMakeTransp;

        private ColorDialog colorDialogTransparent;

        private Button btnColorSelect;

        private System.ComponentModel.Container components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo box items are added in the same order as the Dither_Method members, so
        /// SelectedIndex is the value stored at offset 24. Starting values set here, such as fps 15
        /// and 64 colors, are replaced in Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.numfps = new NumericUpDown();
            this.lblfps = new Label();
            this.lblloop = new Label();
            this.lblDitherMethod = new Label();
            this.lblColorLimit = new Label();
            this.lblFuzz = new Label();
            this.numloop = new NumericUpDown();
            this.cbDitherMethod = new ComboBox();
            this.numcolor = new NumericUpDown();
            this.numfuzz = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.cbDropLocal = new CheckBox();
            this.cbAdaptive = new CheckBox();
            this.btnDefault = new Button();
            this.btnRichColor = new Button();
            this.btnHC = new Button();
            this.cbMakeTransp = new CheckBox();
            this.colorDialogTransparent = new ColorDialog();
            this.btnColorSelect = new Button();
            ((ISupportInitialize)this.numfps).BeginInit();
            ((ISupportInitialize)this.numloop).BeginInit();
            ((ISupportInitialize)this.numcolor).BeginInit();
            ((ISupportInitialize)this.numfuzz).BeginInit();
            base.SuspendLayout();

            this.numfps.Location = new System.Drawing.Point(111, 16);
            this.numfps.Maximum = new Decimal(new Int32[] { 30, 0, 0, 0 });
            this.numfps.Minimum = new Decimal(new Int32[] { 1, 0, 0, 0 });
            this.numfps.Name = "numfps";
            this.numfps.Size = new System.Drawing.Size(58, 22);
            this.numfps.TabIndex = 0;
            this.numfps.Value = new Decimal(new Int32[] { 15, 0, 0, 0 });
            this.lblfps.AutoSize = true;
            this.lblfps.Font = new System.Drawing.Font("PMingLiU", 9f, FontStyle.Regular, GraphicsUnit.Point, 136);
            this.lblfps.Location = new System.Drawing.Point(11, 21);
            this.lblfps.Name = "lblfps";
            this.lblfps.Size = new System.Drawing.Size(58, 12);
            this.lblfps.TabIndex = 1;
            this.lblfps.Text = "Drop every";
            this.lblfps.Click += new EventHandler(this.lblfps_Click);
            this.lblloop.AutoSize = true;
            this.lblloop.Location = new System.Drawing.Point(11, 55);
            this.lblloop.Name = "lblloop";
            this.lblloop.Size = new System.Drawing.Size(36, 12);
            this.lblloop.TabIndex = 2;
            this.lblloop.Text = "Loop#";
            this.lblloop.Click += new EventHandler(this.lblloop_Click);
            this.lblDitherMethod.AutoSize = true;
            this.lblDitherMethod.Location = new System.Drawing.Point(11, 89);
            this.lblDitherMethod.Name = "lblDitherMethod";
            this.lblDitherMethod.Size = new System.Drawing.Size(73, 12);
            this.lblDitherMethod.TabIndex = 3;
            this.lblDitherMethod.Text = "Dither Method";
            this.lblDitherMethod.Click += new EventHandler(this.lblDitherMethod_Click);
            this.lblColorLimit.AutoSize = true;
            this.lblColorLimit.Location = new System.Drawing.Point(11, 123);
            this.lblColorLimit.Name = "lblColorLimit";
            this.lblColorLimit.Size = new System.Drawing.Size(60, 12);
            this.lblColorLimit.TabIndex = 4;
            this.lblColorLimit.Text = "Color Limit";
            this.lblColorLimit.Click += new EventHandler(this.lblColorLimit_Click);
            this.lblFuzz.AutoSize = true;
            this.lblFuzz.Location = new System.Drawing.Point(11, 157);
            this.lblFuzz.Name = "lblFuzz";
            this.lblFuzz.Size = new System.Drawing.Size(66, 12);
            this.lblFuzz.TabIndex = 5;
            this.lblFuzz.Text = "Fuzziness(%)";
            this.lblFuzz.Click += new EventHandler(this.lblFuzz_Click);
            this.numloop.Location = new System.Drawing.Point(111, 50);
            this.numloop.Maximum = new Decimal(new Int32[] { 99, 0, 0, 0 });
            this.numloop.Name = "numloop";
            this.numloop.Size = new System.Drawing.Size(120, 22);
            this.numloop.TabIndex = 6;
            this.cbDitherMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDitherMethod.FormattingEnabled = true;
            this.cbDitherMethod.Items.AddRange(new object[]
            {
                "Burke",
                "Floyd-Steinburg",
                "JJN",
                "Ordered",
                "Sierra3",
                "Stucki",
                "Floyd(ImageMagick)",
                "None",
                "IM:Checker",
                "IM:DisperseOrdered2x2",
                "IM:DisperseOrdered3x3",
                "IM:DisperseOrdered8x8",
                "IM:Halftone4x4 angled",
                "IM:Halftone6x6 angled",
                "IM:Halftone8x8 angled",
                "IM:Halftone4x4 ortho",
                "IM:Halftone6x6 ortho",
                "IM:Halftone8x8 ortho",
                "IM:Circle5x5 black",
                "IM:Circle5x5 white",
                "IM:Circle7x7 black",
                "IM:Circle7x7 white"
            });
            this.cbDitherMethod.Location = new System.Drawing.Point(111, 85);
            this.cbDitherMethod.Name = "cbDitherMethod";
            this.cbDitherMethod.Size = new System.Drawing.Size(163, 20);
            this.cbDitherMethod.TabIndex = 7;
            this.cbDitherMethod.SelectedIndexChanged += new EventHandler(this.cbDitherMethod_SelectedIndexChanged);
            this.numcolor.Location = new System.Drawing.Point(111, 118);
            this.numcolor.Maximum = new Decimal(new Int32[] { 256, 0, 0, 0 });
            this.numcolor.Minimum = new Decimal(new Int32[] { 4, 0, 0, 0 });
            this.numcolor.Name = "numcolor";
            this.numcolor.Size = new System.Drawing.Size(120, 22);
            this.numcolor.TabIndex = 8;
            this.numcolor.Value = new Decimal(new Int32[] { 64, 0, 0, 0 });
            this.numfuzz.Location = new System.Drawing.Point(111, 152);
            this.numfuzz.Maximum = new Decimal(new Int32[] { 50, 0, 0, 0 });
            this.numfuzz.Name = "numfuzz";
            this.numfuzz.Size = new System.Drawing.Size(120, 22);
            this.numfuzz.TabIndex = 9;
            this.btnOK.Location = new System.Drawing.Point(37, 278);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(160, 278);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(185, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 12);
            this.label1.TabIndex = 12;
            this.label1.Text = "frames";
            this.cbDropLocal.AutoSize = true;
            this.cbDropLocal.Location = new System.Drawing.Point(11, 185);
            this.cbDropLocal.Name = "cbDropLocal";
            this.cbDropLocal.Size = new System.Drawing.Size(235, 16);
            this.cbDropLocal.TabIndex = 13;
            this.cbDropLocal.Text = "Drop local colormaps (smaller file, less color)";
            this.cbDropLocal.UseVisualStyleBackColor = true;
            this.cbAdaptive.AutoSize = true;
            this.cbAdaptive.Location = new System.Drawing.Point(11, 208);
            this.cbAdaptive.Name = "cbAdaptive";
            this.cbAdaptive.Size = new System.Drawing.Size(303, 16);
            this.cbAdaptive.TabIndex = 14;
            this.cbAdaptive.Text = "Adaptive frame insert (better compression for simple image)";
            this.cbAdaptive.UseVisualStyleBackColor = true;
            this.btnDefault.Location = new System.Drawing.Point(319, 31);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(75, 23);
            this.btnDefault.TabIndex = 15;
            this.btnDefault.Text = "Default";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new EventHandler(this.btnDefault_Click);
            this.btnRichColor.Location = new System.Drawing.Point(319, 83);
            this.btnRichColor.Name = "btnRichColor";
            this.btnRichColor.Size = new System.Drawing.Size(75, 23);
            this.btnRichColor.TabIndex = 16;
            this.btnRichColor.Text = "RichColor";
            this.btnRichColor.UseVisualStyleBackColor = true;
            this.btnRichColor.Click += new EventHandler(this.btnRichColor_Click);
            this.btnHC.Location = new System.Drawing.Point(319, 135);
            this.btnHC.Name = "btnHC";
            this.btnHC.Size = new System.Drawing.Size(75, 23);
            this.btnHC.TabIndex = 17;
            this.btnHC.Text = "SmallestFile";
            this.btnHC.UseVisualStyleBackColor = true;
            this.btnHC.Click += new EventHandler(this.btnHC_Click);
            this.cbMakeTransp.AutoSize = true;
            this.cbMakeTransp.Location = new System.Drawing.Point(11, 234);
            this.cbMakeTransp.Name = "cbMakeTransp";
            this.cbMakeTransp.Size = new System.Drawing.Size(153, 16);
            this.cbMakeTransp.TabIndex = 18;
            this.cbMakeTransp.Text = "Make this color transparent:";
            this.cbMakeTransp.UseVisualStyleBackColor = true;
            this.btnColorSelect.FlatStyle = FlatStyle.Flat;
            this.btnColorSelect.Location = new System.Drawing.Point(171, 230);
            this.btnColorSelect.Name = "btnColorSelect";
            this.btnColorSelect.Size = new System.Drawing.Size(89, 23);
            this.btnColorSelect.TabIndex = 19;
            this.btnColorSelect.Text = "Select Color";
            this.btnColorSelect.UseVisualStyleBackColor = true;
            this.btnColorSelect.Click += new EventHandler(this.btnColorSelect_Click);
            base.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.btnCancel;
            base.ClientSize = new System.Drawing.Size(418, 317);
            base.Controls.Add(this.btnColorSelect);
            base.Controls.Add(this.cbMakeTransp);
            base.Controls.Add(this.btnHC);
            base.Controls.Add(this.btnRichColor);
            base.Controls.Add(this.btnDefault);
            base.Controls.Add(this.cbAdaptive);
            base.Controls.Add(this.cbDropLocal);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.numfuzz);
            base.Controls.Add(this.numcolor);
            base.Controls.Add(this.cbDitherMethod);
            base.Controls.Add(this.numloop);
            base.Controls.Add(this.lblFuzz);
            base.Controls.Add(this.lblColorLimit);
            base.Controls.Add(this.lblDitherMethod);
            base.Controls.Add(this.lblloop);
            base.Controls.Add(this.lblfps);
            base.Controls.Add(this.numfps);
            base.Name = "frmConfig";
            this.Text = "Gif Settings";
            base.Load += new EventHandler(this.frmConfig_Load);
            ((ISupportInitialize)this.numfps).EndInit();
            ((ISupportInitialize)this.numloop).EndInit();
            ((ISupportInitialize)this.numcolor).EndInit();
            ((ISupportInitialize)this.numfuzz).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// NumericUpDown.Value throws ArgumentOutOfRangeException outside its range (fps 1–30, loop
        /// 0–99, colors 4–256, fuzz 0–50), and SelectedIndex throws outside -1..21, so CONFIG must
        /// already hold in-range values.
        /// </summary>
        private unsafe void frmConfig_Load(object sender, EventArgs e)
        {
            Int32 value_fps = *(Int32*)((Byte*)this.iConfig + 4);
            this.numfps.Value = value_fps;
            Int32 value_loop = *(Int32*)((Byte*)this.iConfig + 8);
            this.numloop.Value = value_loop;
            Int32 value_limit = *(Int32*)((Byte*)this.iConfig + 12);
            this.numcolor.Value = value_limit;
            Int32 value_fuzz = *(Int32*)((Byte*)this.iConfig + 16);
            this.numfuzz.Value = value_fuzz;
            Int32 value_dither = *(Int32*)((Byte*)this.iConfig + 24);
            this.cbDitherMethod.SelectedIndex = value_dither;
            Byte value_adaptive = *((Byte*)this.iConfig + 1);
            this.cbAdaptive.Checked = (value_adaptive != 0);
            Byte value_local = *(Byte*)this.iConfig;
            this.cbDropLocal.Checked = (value_local != 0);
            Byte value_istransp = *((Byte*)this.iConfig + 2);
            this.cbMakeTransp.Checked = (value_istransp != 0);
            unsafe
            {
                // Alpha sits after RGB in memory (byte 23), but Color.FromArgb takes alpha first,
                // so the reads are reordered to match.
                Byte value_a = *((Byte*)this.iConfig + 23);
                Byte value_r = *((Byte*)this.iConfig + 20);
                Byte value_g = *((Byte*)this.iConfig + 21);
                Byte value_b = *((Byte*)this.iConfig + 22);
                this.colorDialogTransparent.Color = Color.FromArgb(value_a, value_r, value_g, value_b);
            }
            // The button's text color previews the chosen transparent color.
            this.btnColorSelect.ForeColor = this.colorDialogTransparent.Color;
        }

        private void lblloop_Click(object sender, EventArgs e)
        {
        }

        private void lblFuzz_Click(object sender, EventArgs e)
        {
        }

        private void lblColorLimit_Click(object sender, EventArgs e)
        {
        }

        private void lblDitherMethod_Click(object sender, EventArgs e)
        {
        }

        private void lblfps_Click(object sender, EventArgs e)
        {
        }

        private void numfps_ValueChanged(object sender, EventArgs e)
        {
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // btnCancel also has DialogResult.Cancel, so it closes without writing CONFIG.
            this.Close();
        }

        private unsafe void btnOK_Click(object sender, EventArgs e)
        {
            // No DecimalPlaces is set, so the default of 0 keeps each value whole, and
            // Decimal.ToInt32 loses nothing.
            Decimal fps = this.numfps.Value;
            unsafe
            {
                *(Int32*)((Byte*)this.iConfig + 4) = Decimal.ToInt32(fps);
            }
            Decimal loop = this.numloop.Value;
            unsafe
            {
                *(Int32*)((Byte*)this.iConfig + 8) = Decimal.ToInt32(loop);
            }
            Decimal colorlimit = this.numcolor.Value;
            unsafe
            {
                *(Int32*)((Byte*)this.iConfig + 12) = Decimal.ToInt32(colorlimit);
            }
            Decimal fuzz = this.numfuzz.Value;
            unsafe
            {
                *(Int32*)((Byte*)this.iConfig + 16) = Decimal.ToInt32(fuzz);
            }
            // If no item is selected, -1 is written.
            Int32 dither = this.cbDitherMethod.SelectedIndex;
            unsafe
            {
                *(Int32*)((Byte*)this.iConfig + 24) = dither;
            }
            // Convert.ToByte turns a bool into 1 or 0, which is the byte form Load tests with !=
            // 0.
            bool adaptive = this.cbAdaptive.Checked;
            unsafe
            {
                *((Byte*)this.iConfig + 1) = Convert.ToByte(adaptive);
            }
            bool droplocal = this.cbDropLocal.Checked;
            unsafe
            {
                *(Byte*)this.iConfig = Convert.ToByte(droplocal);
            }
            bool transp = this.cbMakeTransp.Checked;
            unsafe
            {
                *((Byte*)this.iConfig + 2) = Convert.ToByte(transp);
            }
            Color color = this.colorDialogTransparent.Color;
            unsafe
            {
                *((Byte*)this.iConfig + 23) = color.A;
                *((Byte*)this.iConfig + 20) = color.R;
                *((Byte*)this.iConfig + 21) = color.G;
                *((Byte*)this.iConfig + 22) = color.B;
            }
            this.Close();
        }

        /// <summary>
        /// Sets fps 2, loop 0, 128 colors (1 &lt;&lt; 7), fuzz 3, dither index 6
        /// ("Floyd(ImageMagick)"), adaptive off and drop-local on. The transparency settings are
        /// left untouched.
        /// </summary>
        private void btnDefault_Click(object sender, EventArgs e)
        {
            Int32 _fps = (Int32)(1 * 2);
            Int32 _loop = (Int32)(1 - 1);
            Int32 _limit = (Int32)(1 << 7);
            Int32 _fuzz = (Int32)(1 + 2);
            this.numfps.Value = _fps;
            this.numloop.Value = _loop;
            this.numcolor.Value = _limit;
            this.numfuzz.Value = _fuzz;
            this.cbDitherMethod.SelectedIndex = (Int32)(1 + 5);
            this.cbAdaptive.Checked = false;
            this.cbDropLocal.Checked = true;
        }

        private void btnRichColor_Click(object sender, EventArgs e)
        {
            Int32 _fps = (Int32)(1 + 2);
            Int32 _loop = (Int32)(1 - 1);
            Int32 _limit = (Int32)(1 << 8);
            this.numfps.Value = _fps;
            this.numloop.Value = _loop;
            this.numcolor.Value = _limit;
            // Fuzz reuses _fps, so it is set to 3.
            this.numfuzz.Value = _fps;
            // Index 5 is "Stucki".
            this.cbDitherMethod.SelectedIndex = (Int32)(1 + 4);
            this.cbAdaptive.Checked = true;
            this.cbDropLocal.Checked = false;
        }

        private void btnHC_Click(object sender, EventArgs e)
        {
            Int32 _fps = (Int32)(1 * 2);
            Int32 _loop = (Int32)(1 - 1);
            Int32 _limit = (Int32)(1 << 8);
            Int32 _fuzz = (Int32)(1 + 4);
            this.numfps.Value = _fps;
            this.numloop.Value = _loop;
            this.numcolor.Value = _limit;
            this.numfuzz.Value = _fuzz;
            // 2 + 4 * 2 = 10, which selects "IM:DisperseOrdered3x3".
            this.cbDitherMethod.SelectedIndex = (Int32)(2 + 4 * 2);
            this.cbAdaptive.Checked = true;
            this.cbDropLocal.Checked = true;
        }

        private void cbDitherMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void btnColorSelect_Click(object sender, EventArgs e)
        {
            // The ShowDialog result is ignored. On cancel the dialog keeps its previous Color, so
            // the preview is unchanged.
            this.colorDialogTransparent.ShowDialog();
            this.btnColorSelect.ForeColor = this.colorDialogTransparent.Color;
        }
    }
}
