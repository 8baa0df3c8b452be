/*
 * Shows a borderless splash form with a logo, a wait message and the version of the assembly that
 * holds MainApp. The logo comes from a fallback chain. GetLogoBitmap tries app-specific rebranding
 * and resources, then general ones. The constructor adds a rebranding image file and, if loading
 * throws, images fetched by name. The static current field points at the latest instance, so
 * SetLogo can swap the logo later from another thread through Invoke, and KillMe clears it after
 * closing. OnLoad applies kiosk mode and the configured screen size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using Alnotor.CompactForms;
using System.Security.Principal;

using Alnotor.Infrastructure;
using Alnotor.Warehouse.Compact.Forms;
using Alnotor.Warehouse.Compact.Forms.Properties;

namespace Alnotor.Warehouse.Compact
{
	/// <summary>
	/// This form is shown before the actual app window is opened. 
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox logoBox;
		private System.Windows.Forms.Label versionlabel;
		private static int screenWidth = 0;
		/// <summary>
		/// Latest constructed splash, read by SetLogo and cleared by KillMe; a second Splash
		/// replaces the first here.
		/// </summary>
		private static Splash current;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Splash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			current = this;
			this.Text = "ZalvaVik";

			Image bmp = null;

			try
			{
				screenWidth = 300;
				StartPosition = FormStartPosition.CenterScreen;

				Path.GetDirectoryName(Application.ExecutablePath);

				bmp = GetLogoBitmap();

				if (bmp == null)
				{
					// Reached only when GetLogoBitmap returned null without throwing; when it
					// throws, the catch below takes over instead.
					bmp = Rebranding.TryGetImageFile("logotype", FolderInfo.GetPlatformInfrastructureDir());
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex, Log.LogType.Error);

				if (bmp == null)
				{
					// When the working area is wider than 292 pixels the large logo is tried
					// first; a failed or null result falls through to the small one.
					if (Screen.PrimaryScreen.WorkingArea.Width > 292)
					{
						try
						{
							bmp = Alnotor.LR.GetImage("logotype-large.png");
						}
						catch (Exception) { }
					}

					if (bmp == null)
					try
					{
						bmp = Alnotor.LR.GetImage("logotype.png");
					}
					catch (Exception) { }
				}
			}

			if (bmp != null)
			{
				// logoBox still has its designer size of 634 by 433 here, so an 800 by 200 logo is
				// zoomed to fit, while a 200 by 100 one is shown centred at its natural size.
				if ((bmp.Width > logoBox.Width) || (bmp.Height > logoBox.Height))
				{
					logoBox.SizeMode = PictureBoxSizeMode.Zoom;
				}
				else
				{
					logoBox.SizeMode = PictureBoxSizeMode.CenterImage;
				}
				logoBox.Image = bmp;
				try
				{
					// Painting the form in the colour of the logo's top-left pixel blends the logo
					// into the background; any failure here, including an image that is not a
					// Bitmap, leaves the designer colour.
					this.BackColor = (bmp as Bitmap).GetPixel(0, 0);
				}
				catch { }
			}
			label3.Text = Alnotor.LR.Get("wait");

			Type t = typeof(MainApp);
			string version = "";
			// The version shown replaces the designer placeholder text of versionlabel.
			version = t.Assembly.GetName().Version.ToString();
			versionlabel.Text = version;
		}

		/// <summary>
		/// Returns the first logo found, or null. The order is: the base rebranding splash for the
		/// default app id, the "appres" resources in the app directory, the general rebranding
		/// splash, the general "appres" resources, then images fetched by name. Each resource step
		/// tries the large logo first only on working areas wider than 292 pixels.
		/// </summary>
		private static Image GetLogoBitmap()
		{
			Image bmp = null;

			string appDir = MainApp.GetAppDirectoryDefault();
			if (!String.IsNullOrEmpty(appDir))
			{
				bmp = Rebranding.GetBaseLogotypeSplash(MainApp.GetAppIdDefault());
				if (bmp == null)
				{
					// This path-specific accessor is released on both branches below once an image
					// has been tried; the general accessor further down is not released.
					ResourcesManager a0 = ResourcesManager.GetAccessorByPath(appDir, "appres");
					if (a0 != null)
					{
						if (Screen.PrimaryScreen.WorkingArea.Width > 292)
						{
							try
							{
								bmp = a0.GetImage("logotype-large", false);
							}
							catch (Exception) { }
						}
						if (bmp == null)
						{
							try
							{
								bmp = a0.GetImage("logotype", false);
							}
							catch { }
							finally
							{
								a0.ReleaseResources();
							}
						}
						else
						{
							a0.ReleaseResources();
						}
					}
				}
			}

			if (bmp == null)
			{
				bmp = Rebranding.GetLogotypeSplash();
			}

			if (bmp == null)
			{
				ResourcesManager a1 = ResourcesManager.GetAccessor("appres");
				if (a1 != null)
				{
					if (Screen.PrimaryScreen.WorkingArea.Width > 292)
					{
						try
						{
							bmp = a1.GetImage("logotype-large", false);
						}
						catch (Exception) { }
					}
					if (bmp == null)
					{
						try
						{
							bmp = a1.GetImage("logotype", false);
						}
						catch (Exception) { }
					}
				}
				if (bmp == null)
				{
					if (Screen.PrimaryScreen.WorkingArea.Width > 292)
					{
						try
						{
							bmp = Alnotor.LR.GetImage("logotype-large.png");
						}
						catch (Exception) { }
					}

					if (bmp == null)
					try
					{
						bmp = Alnotor.LR.GetImage("logotype.png");
					}
					catch (Exception) { }
				}
			}
			else
			{
				// The flag is set when the image came from the app-directory steps or from
				// GetLogotypeSplash; images found by the fallbacks in the branch above leave it
				// untouched.
				Rebranding.HasLogoSplashApplied = true;
			}

			return bmp;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Resize might be impossible before the form is fully loaded
			FormBorderStyle = FormBorderStyle.None;
			// Kiosk mode fills the screen and stays on top; a null configuration counts as not
			// kiosk.
			if ((MainApp.Configuration != null) && MainApp.Configuration.AppSettings.GetBoolean("kiosk", false))
			{
				WindowState = FormWindowState.Maximized;
				TopMost = true;
			}
			else
			{
				WindowState = FormWindowState.Normal;
				TopMost = false;
			}
			// The default size is 240 by 320. A screenwidth of "480" gives a width of 480, while
			// an empty or non-numeric value keeps the default.
			int w = 240;
			int h = 320;
			int v;
			if (MainApp.Configuration != null)
			{
				string s = MainApp.Configuration.AppSettings["screenwidth"];
				if (!String.IsNullOrEmpty(s) && Int32.TryParse(s, out v)) w = v;
				s = MainApp.Configuration.AppSettings["screenheight"];
				if (!String.IsNullOrEmpty(s) && Int32.TryParse(s, out v)) h = v;
			}
			Size = new Size(w, h);
			StartPosition = FormStartPosition.CenterScreen;
			// Size and position are set before base.OnLoad so that handlers of the Load event see
			// the final layout.
			base.OnLoad(e);
		}

		public Splash(Form f)
			: this()
		{ }

		/// <summary>
		/// Closes the form. Hook as Form's closing event handler.
		/// </summary>
		public void KillMe(object o, EventArgs e)
		{
			// Clearing current after Close makes later SetLogo calls return at once.
			Close();
			current = null;
		}

		/// <summary>
		/// Replaces splashscreen logo
		/// </summary>
		public static void SetLogo(string name, string logoFolder)
		{
			// Nothing happens when no splash is open.
			if (current == null) return;
			try
			{
				Image bmp = null;
				try
				{
					// The image is loaded on the calling thread. Only the control update below is
					// marshalled to the form's UI thread, because controls must be touched on the
					// thread that created them.
					bmp = GetLogoBitmap();
				}
				catch (Exception ex)
				{
					Log.Write(ex, Log.LogType.Error);
					if (bmp == null)
					{
						if (Screen.PrimaryScreen.WorkingArea.Width > 292)
						{
							try
							{
								bmp = Alnotor.LR.GetImage("logotype-large.png");
							}
							catch (Exception) { }
						}

						if (bmp == null)
						try
						{
							bmp = Alnotor.LR.GetImage("logotype.png");
						}
						catch (Exception) { }
					}
				}
				if (bmp != null)
				{
					// Invoke blocks until the UI thread has applied the image. Any failure,
					// including one from Invoke, is swallowed by the outer catch, so a logo update
					// never reaches the caller.
					current.Invoke(new System.Threading.ThreadStart(
						delegate()
						{
							if ((bmp.Width > current.logoBox.Width) || (bmp.Height > current.logoBox.Height))
							{
								current.logoBox.SizeMode = PictureBoxSizeMode.Zoom;
							}
							else
							{
								current.logoBox.SizeMode = PictureBoxSizeMode.CenterImage;
							}
							current.logoBox.Image = bmp;
						}));
				}
			}
			catch { }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer Code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.logoBox = new System.Windows.Forms.PictureBox();
			this.versionlabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// logoBox
			// 
			this.logoBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.logoBox.Location = new System.Drawing.Point(3, 3);
			this.logoBox.Name = "logoBox";
			this.logoBox.Size = new System.Drawing.Size(634, 433);
			this.logoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// versionlabel
			// 
			this.versionlabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.versionlabel.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			this.versionlabel.Location = new System.Drawing.Point(3, 459);
			this.versionlabel.Name = "versionlabel";
			this.versionlabel.Size = new System.Drawing.Size(70, 20);
			this.versionlabel.Text = "2.6.00001";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(73, 459);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(564, 20);
			this.label4.Text = "© 2005-" + DateTime.Now.Year.ToString() + ", Alnotor";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label3.ForeColor = System.Drawing.Color.DarkRed;
			this.label3.Location = new System.Drawing.Point(3, 439);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(634, 20);
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Splash
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.versionlabel);
			this.Controls.Add(this.logoBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "Splash";
			this.Text = "Splash";
			this.TopMost = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			this.ResumeLayout(false);

		}
		#endregion

	}
}
