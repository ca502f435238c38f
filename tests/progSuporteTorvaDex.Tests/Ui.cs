using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace progSuporteTorvaDex.Tests
{
    /// <summary>
    /// Starts the program as its users do (Program.Main with the command line) on its own UI
    /// thread, records the text of every message box it shows and closes it, and hands every
    /// other open form to <see cref="OnForm"/> so a test can act as the user.
    /// </summary>
    public static class Ui
    {
        /// <summary>What a Yes/No box is answered.</summary>
        public static DialogResult Answer = DialogResult.Yes;

        /// <summary>Called on each tick with every open form that is not a message box.</summary>
        public static Action<Form> OnForm;

        /// <summary>The ten fixed arguments for the stand-ins, then the action and its own.</summary>
        public static string[] Args(string action, params string[] rest) =>
            new[] { StandIns.SqlServer, "BDContas", "sa", "senha", "N", "BDContas", "BDRequerim", "1433", "TESTE", action }.Concat(rest).ToArray();

        /// <summary>Runs Program.Main and returns the texts of the boxes it showed, in order.</summary>
        public static List<string> Run(string[] args, int timeoutSeconds = 180)
        {
            var boxes = new List<string>();
            Exception failure = null;
            var thread = new Thread(() =>
            {
                // Mono posts every await continuation to one control, made on the first thread that
                // ran a form; each run is a new thread, so that control is made again on this one.
                // Making it also creates this thread's message queue, without which Mono does not
                // tick the timer below in Application.DoEvents.
                var marshal = new Control();
                marshal.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, marshal);
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name != "MessageBoxForm")
                        {
                            OnForm?.Invoke(form);
                            continue;
                        }
                        if (!form.Visible || form.DialogResult != DialogResult.None)
                            continue;
                        var type = form.GetType();
                        boxes.Add((string)type.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        var buttons = (MessageBoxButtons)type.GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        form.DialogResult = buttons == MessageBoxButtons.OK ? DialogResult.OK : Answer;
                    }
                };
                timer.Start();
                try
                {
                    typeof(progSuporteTorvaDex.Model.Orgao).Assembly.EntryPoint.Invoke(null, new object[] { args });
                }
                catch (Exception e)
                {
                    failure = e;
                }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            try
            {
                if (!thread.Join(TimeSpan.FromSeconds(timeoutSeconds)))
                    throw new TimeoutException("the job did not end; boxes so far: " + string.Join(" | ", boxes));
            }
            finally
            {
                OnForm = null;
                Answer = DialogResult.Yes;
            }
            if (failure != null)
                throw failure;
            return boxes;
        }
    }
}
