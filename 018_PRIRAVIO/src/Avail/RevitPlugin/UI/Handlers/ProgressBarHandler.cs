using System;
using System.Windows;
using System.Windows.Threading;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Handlers
{
    /// <summary>
    /// The progress of a long load or export, shown in the progress window: a main bar that
    /// counts the steps (NextCommand sets how many, ProgressMainProcess starts the next one) and
    /// a sub bar that counts the items of the current step (ProgressSubProcess). Closing the
    /// window while work runs asks to cancel; the workers poll IsCanceled.
    /// </summary>
    public class ProgressBarHandler
    {
        private static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        private static readonly Lazy<ProgressBarHandler> _instance = new Lazy<ProgressBarHandler>(() => new ProgressBarHandler());

        private Views.ProgressBar _window;

        public static ProgressBarHandler Instance => _instance.Value;

        public bool IsCanceled { get; private set; }

        public bool IsComplete { get; set; }

        public string Title { get; private set; }

        public int MainMaximum { get; private set; }

        public int MainValue { get; private set; }

        public string MainText { get; private set; }

        public int SubMaximum { get; private set; }

        public int SubValue { get; private set; }

        public string SubText { get; private set; }

        /// <summary>
        /// Starts a new run: counters, cancel and complete flags are reset.
        /// </summary>
        public void Clear()
        {
            IsCanceled = false;
            IsComplete = false;
            MainMaximum = 0;
            MainValue = 0;
            MainText = string.Empty;
            SubMaximum = 0;
            SubValue = 0;
            SubText = string.Empty;
            Refresh();
        }

        public void Show(string title)
        {
            Title = title;
            try
            {
                if (_window == null)
                {
                    _window = new Views.ProgressBar();
                    _window.Closed += (sender, args) => _window = null;
                }

                _window.Show();
                Refresh();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// The run has this many main steps.
        /// </summary>
        public void NextCommand(int steps, string text)
        {
            MainMaximum = steps;
            MainValue = 0;
            MainText = text;
            Refresh();
        }

        /// <summary>
        /// The next main step starts; it has this many items.
        /// </summary>
        public void ProgressMainProcess(int items, string text)
        {
            if (MainValue < MainMaximum)
            {
                MainValue++;
            }

            MainText = text;
            SubMaximum = items;
            SubValue = 0;
            SubText = string.Empty;
            Refresh();
        }

        /// <summary>
        /// The next item of the current step is being worked on.
        /// </summary>
        public void ProgressSubProcess(string text)
        {
            if (SubValue < SubMaximum)
            {
                SubValue++;
            }

            SubText = text;
            Refresh();
        }

        /// <summary>
        /// Asks to cancel the running work; true when the user agrees, and the workers stop at
        /// their next check of IsCanceled.
        /// </summary>
        public bool Cancel()
        {
            if (IsComplete || IsCanceled)
            {
                return true;
            }

            var answer = MessageBox.Show("Cancel the running operation?", Title ?? "AVAIL", MessageBoxButton.YesNo, MessageBoxImage.Question);
            IsCanceled = answer == MessageBoxResult.Yes;
            return IsCanceled;
        }

        public void Close()
        {
            IsComplete = true;
            try
            {
                _window?.Close();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                _window = null;
            }
        }

        private void Refresh()
        {
            var window = _window;
            if (window == null)
            {
                return;
            }

            try
            {
                window.Title = string.IsNullOrEmpty(SubText) ? $"{Title} - {MainText}" : $"{Title} - {MainText} {SubText}";
                window.progressBarStatus.Maximum = Math.Max(MainMaximum, 1);
                window.progressBarStatus.Value = MainValue;
                window.progressBarSubStatus.Maximum = Math.Max(SubMaximum, 1);
                window.progressBarSubStatus.Value = SubValue;
                // The work runs on the window's thread, so pending rendering is let through here.
                window.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            }
            catch (Exception e)
            {
                LOG.Debug(e);
            }
        }
    }
}
