/*
 * A single window computes any one of five linked quantities (MAOFD, lens focal length times a
 * factor, nearest distance dMin, farthest distance dMax and base) from the other four, all tied by
 * SB = 100 * MAOFD * dMax * dMin / (dMax - dMin) / (f * factor). Each Calc button first calls
 * getData to pull every text box into fields held in metric units, then solves for its own field,
 * writes it back through toString and refreshes the ratio. selectSystem and displayData go the
 * other way: they relabel the boxes and show the fields in the chosen unit system. Settings are
 * kept in an XML file beside the executable, read at startup and from the File menu.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;

namespace BaseCalc
{
	public class BaseCalcForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stands for an unbounded dMax. It is stored and shown as is and never converted between
		/// metres and feet, so 999999 round-trips in both unit systems.
		/// </summary>
		private const double dInf = 999999;
		private Button btnCalcF;
		private System.Windows.Forms.TextBox edtDMin;
		private Button btnCalcDMin;
		private System.Windows.Forms.TextBox edtDMax;
		private Button btnDMax;
		private System.Windows.Forms.TextBox edtMAOFD;
		private System.Windows.Forms.TextBox edtBase;
		private Button btnCalcBase;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Button btnCalcMAOFD;
		private System.Windows.Forms.MenuItem menuLoad;
		private System.Windows.Forms.MenuItem menuSave;
		private System.Windows.Forms.MenuItem menuSeparator;
		private System.Windows.Forms.TextBox edtLensF;
		private System.Windows.Forms.TextBox edtLensFF;

		private string _sConfigFile;

		/// <summary>
		/// Always metric: dMaofd and dLensF in mm, dDMin and dDMax in m, dSB in cm, and dLensFF a
		/// plain multiplier on dLensF. They change only through getData, a Calc button, initData or
		/// loadConfig, so they can lag behind what is typed.
		/// </summary>
		private double dMaofd, dLensF, dLensFF, dDMin, dDMax, dSB;
		/// <summary>
		/// Affects only parsing and display, since the stored values stay metric.
		/// </summary>
		private bool _bMetric;
		private System.Windows.Forms.PictureBox pictureBoxFormula;
		private System.Windows.Forms.MenuItem menuReset;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private RadioButton rbMetric;
		private Label lblLensF;
		private Label lblDMin;
		private Label lblDMax;
		private Label lblMAOFD;
		private Label lblBase;
		private Label lblTimes;
		private Label lblRatio;
		private System.Windows.Forms.RadioButton rbImperial;
		private System.Windows.Forms.TextBox edtRatio;

		public BaseCalcForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{ 
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseCalcForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuLoad = new System.Windows.Forms.MenuItem();
			this.menuSave = new System.Windows.Forms.MenuItem();
			this.menuReset = new System.Windows.Forms.MenuItem();
			this.menuSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.lblLensF = new System.Windows.Forms.Label();
			this.btnCalcF = new System.Windows.Forms.Button();
			this.edtLensF = new System.Windows.Forms.TextBox();
			this.edtDMin = new System.Windows.Forms.TextBox();
			this.btnCalcDMin = new System.Windows.Forms.Button();
			this.lblDMin = new System.Windows.Forms.Label();
			this.edtDMax = new System.Windows.Forms.TextBox();
			this.btnDMax = new System.Windows.Forms.Button();
			this.lblDMax = new System.Windows.Forms.Label();
			this.edtMAOFD = new System.Windows.Forms.TextBox();
			this.lblMAOFD = new System.Windows.Forms.Label();
			this.edtBase = new System.Windows.Forms.TextBox();
			this.btnCalcBase = new System.Windows.Forms.Button();
			this.lblBase = new System.Windows.Forms.Label();
			this.btnCalcMAOFD = new System.Windows.Forms.Button();
			this.pictureBoxFormula = new System.Windows.Forms.PictureBox();
			this.rbMetric = new System.Windows.Forms.RadioButton();
			this.rbImperial = new System.Windows.Forms.RadioButton();
			this.edtLensFF = new System.Windows.Forms.TextBox();
			this.lblTimes = new System.Windows.Forms.Label();
			this.lblRatio = new System.Windows.Forms.Label();
			this.edtRatio = new System.Windows.Forms.TextBox();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuFile);
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.Add(this.menuLoad);
			this.menuFile.MenuItems.Add(this.menuSave);
			this.menuFile.MenuItems.Add(this.menuReset);
			this.menuFile.MenuItems.Add(this.menuSeparator);
			this.menuFile.MenuItems.Add(this.menuItemAbout);
			this.menuFile.MenuItems.Add(this.menuItemExit);
			this.menuFile.Text = "File";
			// 
			// menuLoad
			// 
			this.menuLoad.Text = "Load settings";
			this.menuLoad.Click += new System.EventHandler(this.menuLoad_Click);
			// 
			// menuSave
			// 
			this.menuSave.Text = "Save settings";
			this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
			// 
			// menuReset
			// 
			this.menuReset.Text = "Reset values";
			this.menuReset.Click += new System.EventHandler(this.menuReset_Click);
			// 
			// menuSeparator
			// 
			this.menuSeparator.Text = "-";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Text = "About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// lblLensF
			// 
			this.lblLensF.Location = new System.Drawing.Point(0, 42);
			this.lblLensF.Size = new System.Drawing.Size(80, 20);
			this.lblLensF.Text = "Lens f (mm):";
			// 
			// btnCalcF
			// 
			this.btnCalcF.Location = new System.Drawing.Point(168, 42);
			this.btnCalcF.Size = new System.Drawing.Size(64, 20);
			this.btnCalcF.Text = "Calc !";
			this.btnCalcF.Click += new System.EventHandler(this.btnCalcF_Click);
			// 
			// edtLensF
			// 
			this.edtLensF.Location = new System.Drawing.Point(92, 42);
			this.edtLensF.Size = new System.Drawing.Size(32, 20);
			this.edtLensF.Text = "";
			// 
			// edtDMin
			// 
			this.edtDMin.Location = new System.Drawing.Point(92, 74);
			this.edtDMin.Size = new System.Drawing.Size(48, 20);
			this.edtDMin.Text = "";
			// 
			// btnCalcDMin
			// 
			this.btnCalcDMin.Location = new System.Drawing.Point(168, 74);
			this.btnCalcDMin.Size = new System.Drawing.Size(64, 20);
			this.btnCalcDMin.Text = "Calc !";
			this.btnCalcDMin.Click += new System.EventHandler(this.btnCalcDMin_Click);
			// 
			// lblDMin
			// 
			this.lblDMin.Location = new System.Drawing.Point(0, 74);
			this.lblDMin.Size = new System.Drawing.Size(80, 20);
			this.lblDMin.Text = "dMin (m):";
			// 
			// edtDMax
			// 
			this.edtDMax.Location = new System.Drawing.Point(92, 106);
			this.edtDMax.Size = new System.Drawing.Size(48, 20);
			this.edtDMax.Text = "";
			// 
			// btnDMax
			// 
			this.btnDMax.Location = new System.Drawing.Point(168, 106);
			this.btnDMax.Size = new System.Drawing.Size(64, 20);
			this.btnDMax.Text = "Calc !";
			this.btnDMax.Click += new System.EventHandler(this.btnDMax_Click);
			// 
			// lblDMax
			// 
			this.lblDMax.Location = new System.Drawing.Point(0, 106);
			this.lblDMax.Size = new System.Drawing.Size(80, 20);
			this.lblDMax.Text = "dMax (m):";
			// 
			// edtMAOFD
			// 
			this.edtMAOFD.Location = new System.Drawing.Point(92, 8);
			this.edtMAOFD.Size = new System.Drawing.Size(48, 20);
			this.edtMAOFD.Text = "";
			// 
			// lblMAOFD
			// 
			this.lblMAOFD.Location = new System.Drawing.Point(0, 8);
			this.lblMAOFD.Size = new System.Drawing.Size(88, 20);
			this.lblMAOFD.Text = "MAOFD (mm):";
			// 
			// edtBase
			// 
			this.edtBase.Location = new System.Drawing.Point(92, 138);
			this.edtBase.Size = new System.Drawing.Size(48, 20);
			this.edtBase.Text = "";
			// 
			// btnCalcBase
			// 
			this.btnCalcBase.Location = new System.Drawing.Point(168, 138);
			this.btnCalcBase.Size = new System.Drawing.Size(64, 20);
			this.btnCalcBase.Text = "Calc !";
			this.btnCalcBase.Click += new System.EventHandler(this.btnCalcBase_Click);
			// 
			// lblBase
			// 
			this.lblBase.Location = new System.Drawing.Point(0, 138);
			this.lblBase.Size = new System.Drawing.Size(80, 20);
			this.lblBase.Text = "Base (cm):";
			// 
			// btnCalcMAOFD
			// 
			this.btnCalcMAOFD.Location = new System.Drawing.Point(168, 8);
			this.btnCalcMAOFD.Size = new System.Drawing.Size(64, 20);
			this.btnCalcMAOFD.Text = "Calc !";
			this.btnCalcMAOFD.Click += new System.EventHandler(this.btnCalcMAOFD_Click);
			// 
			// pictureBoxFormula
			// 
			this.pictureBoxFormula.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxFormula.Image")));
			this.pictureBoxFormula.Location = new System.Drawing.Point(-1, 219);
			this.pictureBoxFormula.Size = new System.Drawing.Size(240, 40);
			this.pictureBoxFormula.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// rbMetric
			// 
			this.rbMetric.Checked = true;
			this.rbMetric.Location = new System.Drawing.Point(8, 194);
			this.rbMetric.Size = new System.Drawing.Size(56, 20);
			this.rbMetric.Text = "&Metric";
			this.rbMetric.CheckedChanged += new System.EventHandler(this.onSelectMetric);
			// 
			// rbImperial
			// 
			this.rbImperial.Location = new System.Drawing.Point(72, 194);
			this.rbImperial.Size = new System.Drawing.Size(72, 20);
			this.rbImperial.Text = "&Imperial";
			this.rbImperial.CheckedChanged += new System.EventHandler(this.onSelectMetric);
			// 
			// edtLensFF
			// 
			this.edtLensFF.Location = new System.Drawing.Point(134, 42);
			this.edtLensFF.Size = new System.Drawing.Size(32, 20);
			this.edtLensFF.Text = "1";
			// 
			// lblTimes
			// 
			this.lblTimes.Location = new System.Drawing.Point(125, 46);
			this.lblTimes.Size = new System.Drawing.Size(8, 16);
			this.lblTimes.Text = "x";
			this.lblTimes.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblRatio
			// 
			this.lblRatio.Location = new System.Drawing.Point(0, 174);
			this.lblRatio.Size = new System.Drawing.Size(90, 20);
			this.lblRatio.Text = "Base/dMin ratio:";
			// 
			// edtRatio
			// 
			this.edtRatio.Location = new System.Drawing.Point(92, 172);
			this.edtRatio.ReadOnly = true;
			this.edtRatio.Size = new System.Drawing.Size(48, 20);
			this.edtRatio.Text = "";
			// 
			// BaseCalcForm
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(232)), ((System.Byte)(232)));
			this.ClientSize = new System.Drawing.Size(236, 265);
			this.Controls.Add(this.edtRatio);
			this.Controls.Add(this.lblRatio);
			this.Controls.Add(this.lblTimes);
			this.Controls.Add(this.edtLensFF);
			this.Controls.Add(this.rbImperial);
			this.Controls.Add(this.rbMetric);
			this.Controls.Add(this.pictureBoxFormula);
			this.Controls.Add(this.btnCalcMAOFD);
			this.Controls.Add(this.edtBase);
			this.Controls.Add(this.btnCalcBase);
			this.Controls.Add(this.lblBase);
			this.Controls.Add(this.edtMAOFD);
			this.Controls.Add(this.lblMAOFD);
			this.Controls.Add(this.edtDMax);
			this.Controls.Add(this.btnDMax);
			this.Controls.Add(this.lblDMax);
			this.Controls.Add(this.edtDMin);
			this.Controls.Add(this.btnCalcDMin);
			this.Controls.Add(this.lblDMin);
			this.Controls.Add(this.edtLensF);
			this.Controls.Add(this.btnCalcF);
			this.Controls.Add(this.lblLensF);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Text = "Stereo Base Calculator";
			this.Load += new System.EventHandler(this.BaseCalcForm_Load);

		}

		/// <summary>
		/// Windows Forms needs a single-threaded COM apartment on its UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new BaseCalcForm());
		}

		private void BaseCalcForm_Load(object sender, System.EventArgs e)
		{
			_sConfigFile = Assembly.GetExecutingAssembly().GetName().CodeBase;
			_sConfigFile = _sConfigFile.Replace(".exe", ".config");
			if (_sConfigFile.Length >= 8 && _sConfigFile.Substring(0, 8).ToLower().Equals("file:///"))
			{
				// "file:///C:/..." on Windows; on Unix the third slash starts the path.
				_sConfigFile = _sConfigFile.Remove(0, Path.DirectorySeparatorChar == '/' ? 7 : 8);
			}

			// The defaults are set first, the file then overrides whatever keys it holds, and
			// finally the labels and boxes are filled.
			initData(true);
		}

		/// <summary>
		/// nType picks the quantity: 0 MAOFD, 1 lens f or factor, 2 dMin, 3 dMax, 4 base, 5 ratio.
		/// Fewer decimals are kept as values grow; for example, dMin 1.95 m shows "1.95" in metric,
		/// and 1.95 / 0.3048 = 6.398 shows "6.4" in feet.
		/// </summary>
		private string toString(double d, int nType)
		{
			string s = "";
			switch (nType)
			{
				case 0: // mm to inch.
					if (!_bMetric)
						d /= 25.4;
					d = Math.Round(d, _bMetric ? 2 : 3);
					s = d.ToString();
					break;
				case 1: // mm, to keep some precision.
					// Lens f keeps one decimal only below 50: 35.74 shows "35.7" and 85.4 shows
					// "85". Lens f is always in mm.
					d = Math.Round(d, (d < 50) ? 1 : 0);
					s = d.ToString();
					break;
				case 2: // m to ft.
					if (!_bMetric)
						d /= 0.3048;
					d = Math.Round(d, (d < 10) ? 2 : (d < 100) ? 1 : 0);
					s = d.ToString();
					break;
				case 3: // m to ft.
					// The sentinel skips conversion, and any result at or below zero, such as the
					// -1 from btnDMax_Click, is shown as dInf instead.
					if (!_bMetric && d != dInf)
						d /= 0.3048;
					d = Math.Round(d, (d < 10) ? 2 : (d < 100) ? 1 : 0);
					if (d > 0)
						s = d.ToString();
					else
						s = dInf.ToString();
					break;
				case 4: // cm to inch
					if (!_bMetric)
						d /= 2.54;
					d = Math.Round(d, (d < 10) ? 2 : (d < 100) ? 1 : 0);
					s = d.ToString();
					break;
				case 5: // dMin in m over SB in cm, the same in either unit system.
					d *= 100;
					d = Math.Round(d, 0);
					s = d.ToString();
					break;
			}

			return s;
		}
		private void btnCalcF_Click(object sender, System.EventArgs e)
		{
			getData();

			if ((dDMax > dDMin) && (dSB > 0))
			{
				// With the defaults, dMax 999999 makes dMax*dMin/(dMax-dMin) about 1.95, so f =
				// 150 * 1.95 / 6.5 / 1 = 45 mm. Requiring dMax > dMin keeps the denominator
				// positive, and dSB > 0 avoids dividing by zero.
				dLensF = (100 * dMaofd) * (dDMax * dDMin) / (dDMax - dDMin) / dSB / dLensFF;
				edtLensF.Text = toString(dLensF, 1);
				calcRatio();
			}
			else
				edtLensF.Text = "Error!";
		}

		private void btnCalcDMin_Click(object sender, System.EventArgs e)
		{
			getData();

			if ((dDMax > 0) && (dLensF > 0) && (dSB > 0) && (dMaofd > 0))
			{
				// With K = SB*f*factor/(100*MAOFD), the base formula rearranges to dMin =
				// K*dMax/(dMax+K). A is K/dMax, so dMin = A*dMax/(1+A).
				double A = dSB * dLensF * dLensFF / (dMaofd * dDMax * 100);
				dDMin = A * dDMax / (1 + A);
				edtDMin.Text = toString(dDMin, 2);
				calcRatio();
			}
			else
				edtDMin.Text = "Error!";
		}

		private void btnDMax_Click(object sender, System.EventArgs e)
		{
			getData();

			if ((dDMin > 0) && (dLensF > 0) && (dSB > 0) && (dMaofd > 0))
			{
				// Here A = K/dMin, which gives dMax = A*dMin/(A-1). With the defaults but a 13 cm
				// base, A = 585 / 292.5 = 2 and dMax = 3.9 m. A of exactly 1 means an unbounded
				// dMax and is stored as -1, and an A below 1 gives a negative dMax; both show as
				// dInf.
				double A = dSB * dLensF * dLensFF / (dMaofd * dDMin * 100);
				if (A != 1)
				{
					dDMax = A * dDMin / (A - 1);
					edtDMax.Text = toString(dDMax, 3);
				}
				else
				{
					dDMax = -1;
					edtDMax.Text = toString(dDMax, 3);
				}

				calcRatio();
			}
			else
				edtDMax.Text = "Error!";
		}

		private void btnCalcBase_Click(object sender, System.EventArgs e)
		{
			getData();

			if ((dDMax > dDMin) && (dLensF > 0))
			{
				// The defaults give 100 * 1.5 * 1.95 / 45 = 6.5 cm. An empty MAOFD box reads as 0
				// and gives a base of 0.
				dSB = 100 * dMaofd * (dDMax * dDMin) / (dDMax - dDMin) / (dLensF * dLensFF);
				edtBase.Text = toString(dSB, 4);
				calcRatio();
			}
			else
				edtBase.Text = "Error!";
		}

		private void btnCalcMAOFD_Click(object sender, System.EventArgs e)
		{
			getData();

			if ((dDMax > 0) && (dDMin > 0))
			{
				// The base formula is solved for MAOFD; the defaults give 6.5 * 45 / 1.95 / 100 =
				// 1.5 mm.
				dMaofd = dSB / (dDMax * dDMin) * (dDMax - dDMin) * dLensF * dLensFF / 100;
				edtMAOFD.Text = toString(dMaofd, 0);
				calcRatio();
			}
			else
				edtMAOFD.Text = "Error!";
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void calcRatio()
		{
			// Ratio is dMin in m over base in cm, both stored in metric units; type 5 multiplies
			// by 100 in either unit system, so 1.95 m over 6.5 cm shows "1/30".
			edtRatio.Text = "1/" + toString(dDMin / dSB, 5);
		}

		private bool initData(bool bLoad)
		{
			// These defaults form one consistent set: each of them is what its Calc button returns
			// from the other four.
			dMaofd = 1.5;
			dLensF = 45;
			dLensFF = 1;
			dDMin = 1.95;
			dDMax = dInf;
			dSB = 6.5;
			_bMetric = true;

			if (bLoad)
				loadConfig();

			selectSystem();
			return (true);
		}

		/// <summary>
		/// Imperial input is converted to metric here, so the formulas never see feet or inches.
		/// Text that throws FormatException, including an empty box, becomes 0 so that the Calc
		/// guards print "Error!". The factor is the exception: it falls back to 1, so a blank
		/// factor leaves f as entered.
		/// </summary>
		private bool getData()
		{
			// Read MAOFD.
			try
			{
				dMaofd = Double.Parse(edtMAOFD.Text);
				if (!_bMetric)
					dMaofd *= 25.4;
			}
			catch (System.FormatException)
			{
				dMaofd = 0;
			}

			// Read LensF.
			try
			{
				dLensF = Double.Parse(edtLensF.Text);
			}
			catch (System.FormatException)
			{
				dLensF = 0;
			}

			// LensF factor.
			try
			{
				dLensFF = Double.Parse(edtLensFF.Text);
			}
			catch (System.FormatException)
			{
				dLensFF = 1;
			}

			// Read dMin.
			try
			{
				dDMin = Double.Parse(edtDMin.Text);
				if (!_bMetric)
					dDMin *= 0.3048;
			}
			catch (System.FormatException)
			{
				dDMin = 0;
			}

			// Read dMax.
			try
			{
				dDMax = Double.Parse(edtDMax.Text);
				// The sentinel is compared after parsing, so only text that parses to exactly
				// 999999 escapes the feet conversion.
				if (!_bMetric && dDMax != dInf)
					dDMax *= 0.3048;
			}
			catch (System.FormatException)
			{
				dDMax = 0;
			}

			// Read SB.
			try
			{
				dSB = Double.Parse(edtBase.Text);
				if (!_bMetric)
					dSB *= 2.54;
			}
			catch (System.FormatException)
			{
				dSB = 0;
			}

			return (true);
		}

		/// <summary>
		/// This reverses getData by formatting the fields in the current unit system. Setting the
		/// radio buttons here keeps them in step after a load.
		/// </summary>
		private void displayData()
		{
			edtMAOFD.Text = toString(dMaofd, 0);
			edtLensF.Text = toString(dLensF, 1);
			edtLensFF.Text = toString(dLensFF, 1);
			edtDMin.Text = toString(dDMin, 2);
			edtDMax.Text = toString(dDMax, 3);
			edtBase.Text = toString(dSB, 4);
			rbMetric.Checked = _bMetric;
			rbImperial.Checked = !_bMetric;
			calcRatio();
		}

		private void menuLoad_Click(object sender, System.EventArgs e)
		{
			// On failure the fields keep their earlier values, or any read before the fault, and
			// they are redisplayed either way.
			if (!loadConfig())
			{
				MessageBox.Show("Error: cannot load settings.", "Stereo Base Calculator");
			}

			selectSystem();
		}

		private bool loadConfig()
		{
			XmlTextReader xmlRdr = null;
			FileStream fs = null;
			bool bRet = false;

			try
			{
				fs = new FileStream(_sConfigFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				xmlRdr = new XmlTextReader(fs);
				xmlRdr.XmlResolver = null;

				while (xmlRdr.Read())
				{
					switch (xmlRdr.NodeType)
					{
						case XmlNodeType.Element:
							try
							{
								// The wrapper elements have no key attribute, so nothing matches
								// yet bRet is still set. An unparsable value skips only its own
								// entry. The file holds metric values, so nothing is converted
								// here.
								string sKey = xmlRdr.GetAttribute("key");
								string sValue = xmlRdr.GetAttribute("value");

								if (sKey == "MAOFD")
									dMaofd = Double.Parse(sValue);
								else if (sKey == "LensF")
									dLensF = Double.Parse(sValue);
								else if (sKey == "LensFF")
									dLensFF = Double.Parse(sValue);
								else if (sKey == "DMin")
									dDMin = Double.Parse(sValue);
								else if (sKey == "DMax")
									dDMax = Double.Parse(sValue);
								else if (sKey == "SB")
									dSB = Double.Parse(sValue);
								else if (sKey == "Metric")
									_bMetric = Int32.Parse(sValue) == 1;

								bRet = true;
							}
							catch (Exception)
							{
							}
							break;
					}
				}
			}
			catch (System.IO.DirectoryNotFoundException)
			{
			}
			catch (System.IO.FileNotFoundException)
			{
			}
			// A malformed file keeps the values read before the fault.
			catch (System.Xml.XmlException)
			{
			}
			finally
			{
				if (xmlRdr != null)
					xmlRdr.Close(); // Closes both xmlRdr and fs.
			}

			return (bRet);
		}

		private void menuSave_Click(object sender, System.EventArgs e)
		{
			XmlTextWriter xmlWtr = null;

			try
			{
				// Writes the fields, not the boxes, so edits made since the last Calc or load are
				// not saved. The values are metric, with Metric recording the display system, and
				// I/O failures are dropped silently.
				xmlWtr = new XmlTextWriter(_sConfigFile, Encoding.ASCII);
				xmlWtr.Formatting = Formatting.Indented;
				xmlWtr.Indentation = 4;

				xmlWtr.WriteComment(" BaseCalc config file ");
				xmlWtr.WriteStartElement("configuration");
				xmlWtr.WriteStartElement("appSettings");

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "MAOFD");
				xmlWtr.WriteAttributeString("value", dMaofd.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "LensF");
				xmlWtr.WriteAttributeString("value", dLensF.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "LensFF");
				xmlWtr.WriteAttributeString("value", dLensFF.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "DMin");
				xmlWtr.WriteAttributeString("value", dDMin.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "DMax");
				xmlWtr.WriteAttributeString("value", dDMax.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "SB");
				xmlWtr.WriteAttributeString("value", dSB.ToString());
				xmlWtr.WriteEndElement();

				xmlWtr.WriteStartElement("add");
				xmlWtr.WriteAttributeString("key", "Metric");
				xmlWtr.WriteAttributeString("value", _bMetric ? "1" : "0");
				xmlWtr.WriteEndElement();

				xmlWtr.WriteEndElement();
				xmlWtr.WriteEndElement();

				xmlWtr.Flush();
			}
			catch (System.IO.DirectoryNotFoundException)
			{
			}
			catch (System.IO.FileNotFoundException)
			{
			}
			catch (System.IO.IOException)
			{
			}
			catch (System.UnauthorizedAccessException)
			{
			}
			finally
			{
				if (xmlWtr != null)
					xmlWtr.Close();
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutBox about = new AboutBox();
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			about.ShowDialog();
			about.Dispose();
		}

		private void menuReset_Click(object sender, System.EventArgs e)
		{
			// Passing false skips rereading the file, which brings back the built-in defaults in
			// metric.
			initData(false);
		}

		private void onSelectMetric(object sender, System.EventArgs e)
		{
			_bMetric = rbMetric.Checked;
			// A switch fires CheckedChanged on both buttons, and acting only for rbMetric runs
			// selectSystem once. The boxes are not reread first, so unsaved edits are replaced by
			// the converted fields.
			if (sender == rbMetric)
				selectSystem();
		}

		private void selectSystem()
		{
			// Because the fields stay metric, switching to imperial shows the 6.5 cm default base
			// as 6.5 / 2.54 = 2.559, displayed as "2.56" in.
			if (_bMetric)
			{
				lblMAOFD.Text = "MAOFD (mm):";
				lblDMin.Text = "dMin (m):";
				lblDMax.Text = "dMax (m):";
				lblBase.Text = "Base (cm):";
			}
			else
			{
				lblMAOFD.Text = "MAOFD (in):";
				lblDMin.Text = "dMin (ft):";
				lblDMax.Text = "dMax (ft):";
				lblBase.Text = "Base (in):";
			}

			displayData();
		}

	}
}
