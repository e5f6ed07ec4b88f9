/*
 * Application class that starts the native plugin, the global script, the viewport and the boot
 * form, loads the soft-key and text tables, and then drives the FormManager every frame. OnUpdate
 * runs the forms at a target frame rate and releases a finished jingle after a countdown. It turns
 * any exception into an error dialog, first logging it into the system save when a save is loaded.
 * The static jingle fields are shared with SetJingle, which mutes or restores sound channel 0, and
 * OnDraw draws the forms unless QRCode is set.
 */
using System;
using form;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
    public class Main : IApplication
    {
        /// <summary>
        /// Passes itself to Init; GetInstance later casts GetCurrentApp back to Main.
        /// </summary>
        public Main()
        {
            Init(this);
        }

        /// <summary>
        /// Frames left before a finished jingle is released; SetJingle sets it and OnUpdate counts
        /// it down.
        /// </summary>
        public static int jingleWait_;
        /// <summary>
        /// When true, OnDraw skips drawing the forms.
        /// </summary>
        public static bool QRCode;
        /// <summary>
        /// The jingle currently playing, or null; while it is set, channel 0 stays muted.
        /// </summary>
        public static SoundBase jingle_ = null;
        internal AppData apdat_;

        public static Main GetInstance()
        {
            return (Main)IApplication.GetCurrentApp();
        }

        protected override void OnCreate()
        {
            base.OnCreate();
            native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
            Starter.CreateGlobalScript();
            data.StreamingData sd = data.StreamingData.GetInstance();
            StartCoroutine(sd.LoadBanWordData());
            StartCoroutine(Assets.Scripts.data.MonkeyForBanhao.GetInstance().FirstTimeCopyStorage());

            // The viewport is AppData.EVENT_CRUISE_BONUS wide and 280 high;
            // AppData.BeginTempRender scales against that width.
            SetViewport(AppData.EVENT_CRUISE_BONUS, 280);
            AppData conf = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
            canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));

            FormManager fm = FormManager.GetInstance();
            canvas.SetDisplayCurrent(this);
            // The boot form becomes current before the tables load, so it is still shown when
            // loading throws.
            fm.ChangeCurrentForm(conf.frmBoot_, false);

            JarInflater jarI = null;

            try
            {
                string[] tableStrs = null;
                string[][] table = null;
                // Both tables come from record 1 through one inflater, which the finally block
                // closes whether loading succeeds or fails.
                jarI = new JarInflater(RecordStore.ReadRecord(1, 0));
                // Each line is split on tabs into one row; a missing file leaves that table unset.
                tableStrs = StringUtil.LoadStringArray(jarI, "softkey.txt");
                if (tableStrs != null)
                {
                    table = new string[tableStrs.Length][];

                    for (int i = 0; i < table.Length; i++)
                    {
                        table[i] = StringUtil.Split(tableStrs[i], "\t", false, false, false);
                    }
                    Language.SetSoftLabelTable(table);
                }

                tableStrs = StringUtil.LoadStringArray(jarI, "text.txt");
                if (tableStrs != null)
                {
                    table = new string[tableStrs.Length][];
                    for (int i = 0; i < table.Length; i++)
                    {
                        // Text lines hold line breaks as a backslash followed by n, and these
                        // become real newlines before splitting.
                        tableStrs[i] = StringUtil.Replace(tableStrs[i], "\\n", "\n");
                        table[i] = StringUtil.Split(tableStrs[i], "\t", false, false, false);
                    }
                    Language.SetTextTable(table);
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are logged only when Config.PRINT is set, and startup goes on with
                // whatever tables were set.
                if (Config.PRINT)
                    Log.Info(ex);
            }
            finally
            {
                if (jarI != null)
                    jarI.Close();
            }
        }

        protected override void OnUpdate()
        {
            AppData conf = AppData.GetInstance();
            Canvas canvas = Canvas.GetInstance();
            FormManager fm = FormManager.GetInstance();
            try
            {
                // The rate is reset to 20 on every update, so the debug overrides below apply only
                // while their key is held.
                fm.SetTargetFps(20);
                fm.Execute();

                if (jingle_ != null)
                {
                    // While the jingle reports state 3 or 0, jingleWait_ counts down with a
                    // post-decrement; with the default wait of 20 it is checked 21 times (20 down
                    // to 0) before SetJingle(null), about one second at 20 frames per second.
                    if (jingle_.GetState() == 3 ||
                        jingle_.GetState() == 0)
                    {
                        if (jingleWait_-- <= 0)
                        {
                            SetJingle(null);
                        }
                    }
                }

                if (Config.FPS_UNLIMITED)
                {
                    fm.SetTargetFps(120);
                }

                // DEBUG_FAST raises the rate to 400 while key bit 16 is held; the DEBUG_SLOW check
                // runs after it and wins if both keys are held.
                if (Config.DEBUG_FAST)
                {
                    if (canvas.CheckKeyState(16))
                    {
                        fm.SetTargetFps(400);
                    }
                }

                if (Config.DEBUG_SLOW)
                {
                    if (canvas.CheckKeyState(1024))
                    {
                        fm.SetTargetFps(2);
                    }
                }

                // VSync is off so that Unity's targetFrameRate, copied from the form manager, sets
                // the frame rate.
                UnityEngine.QualitySettings.vSyncCount = 0;
                UnityEngine.Application.targetFrameRate = fm.GetTargetFps();
            }
            catch (NotPermitException e)
            {
                // Shows the exception's message, removes all forms, and terminates when none
                // remain.
                Dialog dialog = new Dialog(0, "確認");

                dialog.SetText(
                    Language.LT("起動できません。", string.Empty) + "<br>" + e.DisplayMessage
                    );

                dialog.Show();
                fm.RemoveAllForms();

                if (fm.GetFormsNum() == 0)
                    Terminate();
            }
            catch (System.Exception ex)
            {
                if (Config.PRINT)
                    Log.Info(ex);

                bool debugMode = false;

                // Without a loaded save only a dialog is shown; with one, the exception and the
                // list of open forms are appended to sysSave_.strs[10] and saved first.
                if (conf.save_ == null)
                {
                    Dialog dialog = new Dialog(0, "ｴﾗｰ");

                    dialog.SetText(
                        "エラーが発生しました。"
                        + (Config.DEBUG ? "\n" + ex : string.Empty)
                        );

                    dialog.Show();

                    // Holding key bit 2048 while the error is handled turns on debug mode, which
                    // replaces all forms with an SpForm for the exception.
                    if ((canvas.GetKeypadState() & 2048) != 0)
                    {
                        debugMode = true;
                    }
                }
                else
                {
                    string fstr = string.Empty;

                    for (int i = 0; i < fm.GetFormsNum(); i++)
                    {
                        fstr += fm.GetForm(i) + "\n";
                    }

                    conf.sysSave_.strs[10] += (ex.ToString() + ":" + fstr);

                    // Only the last 1024 characters of the log are kept; a 1100-character log
                    // loses its first 76.
                    if (StringEx.Length(conf.sysSave_.strs[10]) > 1024)
                    {
                        conf.sysSave_.strs[10] = StringEx.SubstringJ(conf.sysSave_.strs[10], StringEx.Length(conf.sysSave_.strs[10]) - 1024);
                    }

                    try
                    {
                        // A failed save is ignored so that the error dialog still appears.
                        conf.SaveSystem();
                    }
                    catch (System.Exception)
                    {
                    }

                    Dialog dialog = new Dialog(0, "ｴﾗｰ");

                    dialog.SetText(
                        "エラーが発生しました。"
                        + (Config.DEBUG ? "\n" + ex : string.Empty)
                        );

                    dialog.Show();

                    if ((canvas.GetKeypadState() & 2048) != 0)
                    {
                        debugMode = true;
                    }


                }

                if (debugMode)
                {
                    fm.RemoveAllForms();
                    fm.Push(new SpForm(ex));
                }
                else
                {
                    fm.RemoveAllForms();
                }

                // The app terminates when no forms are left; debug mode pushes one, so it keeps
                // running.
                if (fm.GetFormsNum() == 0)
                    Terminate();
            }
        }

        protected override void OnDraw()
        {
            try
            {
                if (!QRCode)
                {
                    FormManager fm = FormManager.GetInstance();
                    fm.OnDraw();
                }
            }
            catch (System.Exception e)
            {
                // Drawing errors are logged and do not stop the app.
                Log.Info(e);
            }
        }

        protected override void OnResume()
        {
        }

        protected override void OnSuspend()
        {
            // An analytics page view is dispatched each time the app is suspended.
            analytics.AnalyticsTracker.DispatchPageView();
        }

        protected override void OnDestroy()
        {
            native.AppPlugin.Finish();
        }

        /// <summary>
        /// Starts or clears a jingle; wait is how many frames OnUpdate waits once the jingle
        /// reaches state 3 or 0. Clearing sets channel 0 to sysSave_.ints[3] times 51 (a setting of
        /// 5 gives 255), and a jingle sets it to 0.
        /// </summary>
        public static void SetJingle(SoundBase sound, int wait = 20)
        {
            AppData conf = AppData.GetInstance();
            SoundPlayer mp = SoundPlayer.GetInstance();

            jingle_ = sound;
            jingleWait_ = wait;

            if (jingle_ == null)
            {
                mp.SetVolume(0,
                    conf.sysSave_.ints[3] * 51);
            }
            else
            {
                mp.SetVolume(0, 0);
            }
        }

        public static SoundBase GetJingle()
        {
            return jingle_;
        }

        public override FormManagerBase GetFormManager()
        {
            return FormManager.GetInstance();
        }
    }
}
