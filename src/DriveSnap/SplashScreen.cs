/*
 * Shows a fading splash window on its own STA thread and message loop, while the calling thread
 * reports progress through the static methods. Each status call marks a milestone. A 50 ms timer
 * fades the window in and slides the progress bar toward the milestone's target; after CloseSplash
 * it fades the window out, saves the timings and closes it. Each target is the fraction of the
 * total time at which that milestone arrived on the previous run, kept in the static sPercents and
 * sInterval strings. LoadSettings fills those strings and SerializeSettings writes them out, so
 * LoadSettings belongs before ShowSplash, and SerializeSettings returns the new record only once
 * the fade-out has finished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Archiving;
using Core;

namespace DriveSnap
{
    public partial class SplashScreen : Form
    {
        /// <summary>
        /// Written by ShowForm on the splash thread and polled by ShowSplash. CloseSplash clears
        /// it, and after that the static calls do nothing.
        /// </summary>
        private static SplashScreen ssReference = null;
        private static Thread ssThread = null;
        /// <summary>
        /// Attached as a completion handler, so it runs when the splash form closes, on the splash
        /// thread.
        /// </summary>
        internal static SplashShownHandler ShownCallback = null;
        internal static bool startTimedOut = false;
        private const int fadeInterval = 50;
        private string displayString;
        /// <summary>
        /// Positive while fading in: 0.05 per tick takes about one second to reach full opacity.
        /// CloseSplash replaces it with -fadeOutStep to fade the window out.
        /// </summary>
        private double opacityStep = 0.05;
        private double fadeOutStep = 0.08;
        /// <summary>
        /// position is the bar's current target fraction; shiftAmount is how far the bar has been
        /// drawn, and it grows by reach each tick.
        /// </summary>
        private double position;
        private double shiftAmount = 0.0;
        private double reach = 0.015;
        private List<double> benchmarks = new List<double>();
        /// <summary>
        /// Starts at 1 because the first milestone is recorded at time 0, so the first call aims at
        /// benchmarks[1].
        /// </summary>
        private int benchmarksSoFar = 1;
        private List<double> progressTracker = new List<double>();
        private DateTime splashStartTime = DateTime.MinValue;
        private static string sPercents = string.Empty;
        private static string sInterval = Strings.PCD_SplashScreen.FormDefaultInterval;
        /// <summary>
        /// Counts ticks until CloseSplash; SaveProgressRecord turns this count into the next run's
        /// reach.
        /// </summary>
        private int paints;
        private const char delimiter = '§';
        private const string percentsLabel = "percents";
        private const string intervalLabel = "interval";

        internal static Point screenLocation;

        public SplashScreen()
        {
            InitializeComponent();
            this.Label_Progress.Text = this.Label_ETA.Text = string.Empty;
            this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }
        
        internal static void ShowSplash(Point displayPoint)
        {
            screenLocation = displayPoint;
            
            // screenLocation is updated even when a splash is already up, but no second form is
            // started.
            if (ssReference != null)
            {
                return;
            }

            ssThread = new Thread(new ThreadStart(SplashScreen.ShowForm))
            {
                IsBackground = true
            };
            // Windows Forms needs a single-threaded apartment on the thread that runs the form.
            ssThread.SetApartmentState(ApartmentState.STA);
            ssThread.Start();

            var limit = 200;
            // Waits up to 199 sleeps of 50 ms, about ten seconds, for the form's handle. Running
            // out sets startTimedOut and drops the reference.
            while (--limit > 0 && (SplashScreen.ssReference == null || !SplashScreen.ssReference.IsHandleCreated))
            {
                Thread.Sleep(50);
            }
            if (limit <= 0)
            {
                startTimedOut = true;
                try
                {
                    ssThread.Abort();
                    ssReference = null;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (ShownCallback != null)
                {
                    ssReference.AddCompletedHandler(new EventHandler<EventArgs>(ShownCallback.Invoke));
                }
            }
        }
        
        internal static void CloseSplash()
        {
            if (ssReference != null && !ssReference.IsDisposed)
            {
                // The form is not closed here; the negative step makes the timer fade it out, save
                // the record and close it.
                ssReference.opacityStep = -ssReference.fadeOutStep;
            }
            ssThread = null;
            ssReference = null;
        }
        
        internal static void SetStatus(string status)
        {
            if (CacheManager.Settings != null && CacheManager.Settings.WantsDelay)
            {
                Thread.Sleep(1000);
            }
            SetStatusAndRefresh(status, true);
        }
        
        internal static void SetStatusAndRefresh(string status, bool newProgressBenchmark)
        {
            try
            {
                if (SplashScreen.ssReference != null)
                {
                    // Only stores the text; the timer copies it to the label on the splash thread.
                    SplashScreen.ssReference.displayString = status;
                    if (newProgressBenchmark)
                        SplashScreen.ssReference.NextBenchmarkIsHere();
                }
            }
            catch (Exception)
            {
            }
        }

        internal static void RefreshSplash()
        {
            ssReference?.NextBenchmarkIsHere();
        }

        private static void ShowForm()
        {
            ssReference = new SplashScreen();
            Application.Run(ssReference);
        }

        private void NextBenchmarkIsHere()
        {
            if (splashStartTime == DateTime.MinValue)
            {
                // The clock starts at the first milestone, so that milestone's recorded time is
                // about 0 ms.
                splashStartTime = DateTime.Now;
                ComputeBenchMarks();
            }
            progressTracker.Add(Progress());
            // The bar's start jumps to the previous target before the new target is taken. Once
            // the stored fractions run out, the target is 1.0.
            shiftAmount = position;
            position = benchmarksSoFar < benchmarks.Count ? benchmarks[benchmarksSoFar++]
                                          : benchmarksSoFar > 0 ? 1.0 
                                                                : 0;
        }

        private double Progress()
        {
            return (DateTime.Now - splashStartTime).TotalMilliseconds;
        }

        private void ComputeBenchMarks()
        {
            double interval;
            reach = double.TryParse(sInterval, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out interval) ? interval : 0.0015;
            // Split() breaks on whitespace. Any entry that does not parse, such as the empty one
            // after the trailing blank SaveProgressRecord writes, becomes 1.0.
            foreach (string s in sPercents.Split())
            {
                bool parsed = double.TryParse(s, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double fraction);
                this.benchmarks.Add(parsed ? fraction : 1.0);
            }
        }

        private void SaveProgressRecord()
        {
            sPercents = string.Empty;
            // Each milestone time is divided by the time at the end of the fade-out. Milestones at
            // 0, 1000 and 3000 ms, with the fade ending at 4000 ms, give 0, 0.25 and 0.75.
            double sofar = Progress();
            foreach (double p in progressTracker)
            {
                sPercents += (p / sofar).ToString(Strings.PCD_SplashScreen.FormatTenThousandths, NumberFormatInfo.InvariantInfo) + Strings.PCD_Generic.Blank;
            }
            if (paints > 0)
            {
                // The next run's step is one over this run's tick count, e.g. 80 ticks give
                // 0.0125, so the bar would fill in the same number of ticks.
                reach = 1.0 / paints;
            }
            sInterval = reach.ToString(Strings.PCD_SplashScreen.FormatTenMillionths, NumberFormatInfo.InvariantInfo);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;
                const int WS_EX_TOPMOST = 0x00000008; 
                baseParams.ExStyle |= WS_EX_TOPMOST;

                return baseParams;
            }
        }
        
        private void SplashTimer_Tick(object sender, EventArgs e)
        {
            Label_Progress.Text = displayString;
            if (this.opacityStep > 0)
            {
                this.paints++;
                if (this.Opacity < 1.0)
                {
                    this.Opacity += this.opacityStep;
                }
            }
            else if (Opacity > 0.0)
            {
                Opacity += opacityStep;
            }
            else
            {
                // The record is saved before Close, so completion handlers running on FormClosed
                // already see the new values.
                SaveProgressRecord();
                SplashTimer.Stop();
                Close();
                return;
            }
            // Without a record the bar stays still; otherwise it grows by reach per tick until it
            // reaches or passes position.
            if (!NoProgressRecord() && shiftAmount < position)
            {
                shiftAmount += reach;
                SlidePlank(shiftAmount);
            }
        }
        
        private void SlidePlank(double percent)
        {
            Rectangle progressRectangle = PlankPanel_Filler.ClientRectangle;
            // Width scales with the fraction, e.g. 392 pixels at 0.25 draw 98.
            int pixelWidth = (int)Math.Floor(progressRectangle.Width * percent);
            int pixelHeight = progressRectangle.Height;
            if (pixelWidth > 0 && pixelHeight > 0)
            {
                Rectangle fillRectangle = new Rectangle(progressRectangle.X,
                                                        progressRectangle.Y,
                                                        pixelWidth,
                                                        pixelHeight);

                if (!PlankPanel_Filler.IsDisposed)
                {
                    using (Graphics formGraphics = PlankPanel_Filler.CreateGraphics())
                    {
                        LinearGradientBrush linGradBrush = new LinearGradientBrush(fillRectangle,
                                                                                   Color.FromArgb(58, 96, 151),
                                                                                   Color.FromArgb(181, 237, 254),
                                                                                   LinearGradientMode.Horizontal);
                        formGraphics.FillRectangle(linGradBrush, fillRectangle);
                        linGradBrush.Dispose();
                    }
                }
                // The remaining fraction divided by reach gives the ticks left; that times 50 ms,
                // converted to whole seconds, plus one gives the shown value. At 0.5 with reach
                // 0.0125, 40 ticks make 2000 ms and show 3.
                var eta = 1 + (int)(fadeInterval * ((1.0 - percent) / reach)) / 1000;
                Label_ETA.Text = TextFormatter.QuantLabel(Strings.PCD_Generic.Quant_Sec_Label, eta) + Strings.PCD_SplashScreen.FormETA;
            }
        }
        
        private void SplashScreen_DoubleClick(object sender, EventArgs e)
        {
            Visible = false;
        }

        private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
        {
            OnCompleted(new EventArgs());
        }
        
        private void SplashScreen_Load(object sender, EventArgs e)
        {
            Opacity = 0.0;
            SplashTimer.Interval = fadeInterval;
            SplashTimer.Start();
            ClientSize = BackgroundImage.Size;
            
            Rectangle workingArea = Screen.FromPoint(screenLocation).Bounds;
            Location = new Point(workingArea.X + (workingArea.Width - this.Width) / 2,
                                 workingArea.Y + (workingArea.Height - this.Height) / 2);

            this.Label_Version.Text = DriveSnap.Generic.Name_Product + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // With no stored record the ETA has nothing to go on, so it stays hidden.
            Label_ETA.Visible = !NoProgressRecord();
        }

        private static bool NoProgressRecord()
        {
            return string.IsNullOrWhiteSpace(sPercents);
        }

        internal static void LoadSettings(string cache)
        {
            //format : "percents{0}§interval{1}"
            string[] entries = cache.Split(new char[] { delimiter });
            // Each entry is split into a name and a value, and entries that PairParser rejects or
            // whose names are unknown are skipped. Values stay as text until ComputeBenchMarks
            // parses them.
            foreach (string item in entries)
            {
                if (PairParser.DestructureNameAndValue(item, out string name, out string val))
                {
                    if (name == percentsLabel)
                    {
                        sPercents = val;
                    }
                    else if (name == intervalLabel)
                    {
                        sInterval = val;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the two names LoadSettings looks for, each joined to its value by
        /// KeyValueIO.keyValueBridge, with the delimiter between the two pairs.
        /// </summary>
        internal static string SerializeSettings()
        {
            return string.Empty + 
                   percentsLabel + KeyValueIO.keyValueBridge + sPercents + 
                   delimiter + 
                   intervalLabel + KeyValueIO.keyValueBridge + sInterval;
        }
    }
}
