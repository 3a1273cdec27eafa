using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace BaseCalc.Tests
{
	/// <summary>
	/// Drives the real BaseCalcForm as a user would: types into its fields, clicks its buttons,
	/// menu items and radio buttons, and reads what it shows.
	/// </summary>
	[TestFixture]
	public class BaseCalcFormTests
	{
		private BaseCalcForm form;

		[SetUp]
		public void Start()
		{
			File.Delete(ConfigFile);
			form = new BaseCalcForm();
			form.Show();
		}

		[TearDown]
		public void Stop()
		{
			form.Dispose();
			File.Delete(ConfigFile);
		}

		/// <summary>
		/// BaseCalc.config beside BaseCalc.exe.
		/// </summary>
		private static string ConfigFile
		{
			get { return Path.ChangeExtension(new Uri(typeof(BaseCalcForm).Assembly.CodeBase).LocalPath, ".config"); }
		}

		private object Field(string sName)
		{
			return typeof(BaseCalcForm).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private string Shown(string sName)
		{
			return ((Control)Field(sName)).Text;
		}

		private void Type(string sName, string sText)
		{
			((Control)Field(sName)).Text = sText;
		}

		private void Click(string sName)
		{
			object o = Field(sName);
			if (o is MenuItem)
				((MenuItem)o).PerformClick();
			else
				((Button)o).PerformClick();
		}

		private void Choose(string sName)
		{
			((RadioButton)Field(sName)).Checked = true;
		}

		/// <summary>
		/// Types the five quantities, row by row.
		/// </summary>
		private void Enter(string sMaofd, string sLensF, string sDMin, string sDMax, string sBase)
		{
			Type("edtMAOFD", sMaofd);
			Type("edtLensF", sLensF);
			Type("edtDMin", sDMin);
			Type("edtDMax", sDMax);
			Type("edtBase", sBase);
		}

		private void AssertShown(string sMaofd, string sLensF, string sDMin, string sDMax, string sBase, string sRatio)
		{
			Assert.AreEqual(new string[] { sMaofd, sLensF, sDMin, sDMax, sBase, sRatio },
				new string[] { Shown("edtMAOFD"), Shown("edtLensF"), Shown("edtDMin"), Shown("edtDMax"), Shown("edtBase"), Shown("edtRatio") });
		}

		private void AssertUnits(string sFilm, string sDistance, string sBase)
		{
			Assert.AreEqual(new string[] { "MAOFD (" + sFilm + "):", "dMin (" + sDistance + "):", "dMax (" + sDistance + "):", "Base (" + sBase + "):" },
				new string[] { Shown("lblMAOFD"), Shown("lblDMin"), Shown("lblDMax"), Shown("lblBase") });
		}

		[Test]
		public void StartShowsDefaults()
		{
			Assert.AreEqual("Stereo Base Calculator", form.Text);
			AssertShown("1.5", "45", "1.95", "999999", "6.5", "1/30");
			Assert.AreEqual("1", Shown("edtLensFF"));
			AssertUnits("mm", "m", "cm");
		}

		[Test]
		public void CalcMAOFD()
		{
			Enter("", "50", "2", "10", "5");
			Click("btnCalcMAOFD");
			Assert.AreEqual("1", Shown("edtMAOFD"));
		}

		[Test]
		public void CalcLensF()
		{
			Enter("1.2", "50", "2", "10", "4");
			Click("btnCalcF");
			Assert.AreEqual("75", Shown("edtLensF"));
		}

		[Test]
		public void CalcLensFGuardAndFactor()
		{
			// The guard checks the base it divides by, not the lens field it fills.
			Type("edtLensF", "Error!");
			Click("btnCalcF");
			Assert.AreEqual("45", Shown("edtLensF"));
			Type("edtBase", "");
			Click("btnCalcF");
			Assert.AreEqual("Error!", Shown("edtLensF"));

			// The lens box holds the focal length before the factor, also once redisplayed.
			Type("edtBase", "6.5");
			Type("edtLensFF", "2");
			Click("btnCalcF");
			Assert.AreEqual("22.5", Shown("edtLensF"));
			Choose("rbImperial");
			Assert.AreEqual(new string[] { "22.5", "2" }, new string[] { Shown("edtLensF"), Shown("edtLensFF") });
		}

		[Test]
		public void CalcDMin()
		{
			Enter("1.5", "50", "", "10", "6");
			Click("btnCalcDMin");
			Assert.AreEqual("1.67", Shown("edtDMin"));
		}

		[Test]
		public void CalcDMaxFiniteAndInfinite()
		{
			Enter("1.5", "50", "1.5", "", "6");
			Click("btnDMax");
			Assert.AreEqual("6", Shown("edtDMax"));

			// Base times focal length just reaching infinity, then beyond it.
			Type("edtDMin", "2");
			Click("btnDMax");
			Assert.AreEqual("999999", Shown("edtDMax"));
			Type("edtDMin", "3");
			Click("btnDMax");
			Assert.AreEqual("999999", Shown("edtDMax"));
		}

		[Test]
		public void CalcBaseAndRatio()
		{
			Enter("1.2", "50", "2", "10", "");
			Click("btnCalcBase");
			Assert.AreEqual("6", Shown("edtBase"));
			Assert.AreEqual("1/33", Shown("edtRatio"));
		}

		[Test]
		public void CalcWithBadInputShowsError()
		{
			Enter("1.5", "abc", "1.95", "999999", "6.5");
			Click("btnCalcBase");
			Assert.AreEqual("Error!", Shown("edtBase"));

			Enter("1.5", "abc", "1.95", "999999", "6.5");
			Click("btnCalcDMin");
			Click("btnDMax");
			Assert.AreEqual(new string[] { "Error!", "Error!" }, new string[] { Shown("edtDMin"), Shown("edtDMax") });

			Enter("1.5", "45", "", "999999", "6.5");
			Click("btnCalcMAOFD");
			Assert.AreEqual("Error!", Shown("edtMAOFD"));
		}

		[Test]
		public void ImperialShowsConvertedValues()
		{
			Choose("rbImperial");
			AssertUnits("in", "ft", "in");
			AssertShown("0.059", "45", "6.4", "999999", "2.56", "1/30");

			// The ratio has no unit: a Calc in Imperial shows the one it shows in Metric.
			Click("btnCalcBase");
			Assert.AreEqual("1/30", Shown("edtRatio"));
		}

		[Test]
		public void ResetRestoresDefaults()
		{
			Enter("2", "50", "3", "10", "");
			Type("edtLensFF", "2");
			Click("btnCalcBase");
			Choose("rbImperial");
			Click("menuReset");
			AssertShown("1.5", "45", "1.95", "999999", "6.5", "1/30");
			Assert.AreEqual("1", Shown("edtLensFF"));
			AssertUnits("mm", "m", "cm");
		}

		[Test]
		public void SaveAndLoadSettings()
		{
			Choose("rbImperial");
			Type("edtDMin", "10");
			Click("btnCalcBase");
			Click("menuSave");
			Assert.IsTrue(File.Exists(ConfigFile), ConfigFile);

			Type("edtMAOFD", "3");
			Click("menuReset");
			Click("menuLoad");
			AssertUnits("in", "ft", "in");
			AssertShown("0.059", "45", "10", "999999", "4", "1/30");

			// The next start reads the file too.
			form.Dispose();
			form = new BaseCalcForm();
			form.Show();
			AssertUnits("in", "ft", "in");
			AssertShown("0.059", "45", "10", "999999", "4", "1/30");

			// A cut-off file still starts, with what it read before the break.
			File.WriteAllText(ConfigFile, "<configuration><appSettings><add key=\"MAOFD\" value=\"2\"/>");
			form.Dispose();
			form = new BaseCalcForm();
			form.Show();
			AssertShown("2", "45", "1.95", "999999", "6.5", "1/30");

			// A save that cannot write, here a folder in the file's place, leaves the program running.
			File.Delete(ConfigFile);
			Directory.CreateDirectory(ConfigFile);
			try
			{
				Assert.DoesNotThrow(delegate { Click("menuSave"); });
			}
			finally
			{
				Directory.Delete(ConfigFile);
			}
		}

		[Test]
		public void AboutShowsModalBoxThatOKCloses()
		{
			// The first tick answers the box; a second one means OK left it open, and closes it.
			string sTitle = null;
			int nTicks = 0;
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				Form about = Application.OpenForms[Application.OpenForms.Count - 1];
				if (nTicks++ > 0)
				{
					about.Close();
					return;
				}
				sTitle = about.Text;
				about.AcceptButton.PerformClick();
			};
			timer.Start();
			Click("menuItemAbout");
			timer.Dispose();
			Assert.AreEqual(1, nTicks);
			StringAssert.Contains("Stereo Base Calculator", sTitle);
		}

		[Test]
		public void ExitEndsTheProgram()
		{
			form.Dispose();
			form = new BaseCalcForm();
			// Run as Main runs it; a second tick means Exit left it running, and closes it.
			int nTicks = 0;
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				if (nTicks++ > 0)
					form.Close();
				else
					Click("menuItemExit");
			};
			timer.Start();
			Application.Run(form);
			timer.Dispose();
			Assert.AreEqual(1, nTicks);
		}
	}
}
