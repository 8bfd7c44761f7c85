// The stand-in phone's own class (not an Android name): its UI thread, the activity stack, the dialog on the screen
// and the addresses opened. The phone program (stubs/Device) and the tests drive the app through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;

namespace StandIn
{
    public static class Phone
    {
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<string> Opened = new List<string>();
        static readonly UiThread ui = new UiThread();

        /// <summary>How long the UI thread must stay idle before an action counts as done, in milliseconds.</summary>
        public static int Quiet { get; set; }
        public static Exception Crash { get; private set; }
        public static AlertDialog.Builder Dialog { get; internal set; }
        public static Activity Top => Activities.LastOrDefault();
        public static GoogleMap Map => Top?.FragmentManager.Fragments.Values.OfType<MapFragment>().FirstOrDefault()?.Map;

        public static void Start(Type activity)
        {
            var created = (Activity)Activator.CreateInstance(activity);
            Activities.Add(created);
            created.Create();
        }

        internal static void OnUiThread(Action action)
        {
            if (SynchronizationContext.Current == ui)
                action();
            else
                ui.Post(_ => action(), null);
        }

        /// <summary>Runs the action on the UI thread, then waits until no handler runs and the thread has been idle for Quiet.</summary>
        public static void Run(Action action)
        {
            ui.Post(_ => action(), null);
            long end = Environment.TickCount64 + 30000;
            while ((ui.Busy > 0 || Environment.TickCount64 - ui.LastWork < Quiet) && Environment.TickCount64 < end)
                Thread.Sleep(10);
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            long end = Environment.TickCount64 + timeoutMs;
            bool met = false;
            while (!met && Environment.TickCount64 < end)
                Run(() => met = condition());
            return met;
        }

        public static void Reset() => Run(() =>
        {
            Activities.Clear();
            Opened.Clear();
            Dialog = null;
            Crash = null;
        });

        public static void Type(string id, string text)
        {
            var view = (TextView)Find(id);
            Run(() => view.Text = text);
        }

        public static void Click(string id)
        {
            View view = Find(id);
            Run(() => view.PerformClick());
        }

        public static void Check(string id)
        {
            var view = (RadioButton)Find(id);
            Run(() => view.Checked = true);
        }

        public static void Menu(string title)
        {
            Activity top = Top;
            IMenuItem item = top?.Menu.Items.Find(i => i.Title == title) ?? throw new ArgumentException("O menu não tem " + title);
            Run(() => top.OnOptionsItemSelected(item));
        }

        public static void Ok()
        {
            AlertDialog.Builder dialog = Dialog ?? throw new ArgumentException("Não há diálogo na tela");
            Run(dialog.Ok);
        }

        public static void Back()
        {
            Activity top = Top;
            Run(() => top?.OnBackPressed());
        }

        static View Find(string id) => Top?.Views.Find(view => view.Name == id) ?? throw new ArgumentException("Não há " + id + " na tela");

        class UiThread : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            internal int Busy;
            internal long LastWork;

            internal UiThread() => new Thread(Loop) { IsBackground = true, Name = "UI" }.Start();

            void Loop()
            {
                SetSynchronizationContext(this);
                foreach ((SendOrPostCallback callback, object state) in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        // Only the first exception is kept, and the loop goes on running later
                        // posts. On Android an uncaught exception on the UI thread stops the app.
                        Crash ??= e;
                    }
                    OperationCompleted();
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                OperationStarted();
                queue.Add((d, state));
            }

            public override void OperationStarted() => Interlocked.Increment(ref Busy);

            public override void OperationCompleted()
            {
                LastWork = Environment.TickCount64;
                Interlocked.Decrement(ref Busy);
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
