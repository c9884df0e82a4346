/*
 * A list item that starts its download only after it has stayed visible for one second. Every
 * visibility change runs DelayTime on a pool thread. DelayTime reads and writes StartDownloadItem
 * through the item's Dispatcher. Once it sets that property to true it unhooks the handler, so
 * later visibility changes are ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public class ListBoxTreeItem:ListBoxItem
    {
        /// <summary>
        /// Cancels the pending one-second wait when the item is hidden. It is replaced each time
        /// the item is shown and disposed once the download has started.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();

        public ListBoxTreeItem()
        {
            IsVisibleChanged += ListBoxTreeItem_IsVisibleChanged;
        }

        private void ListBoxTreeItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Task.Run(() => DelayTime((bool)e.NewValue));
        }

        /// <summary>
        /// Set to true after a second of visibility. While it is true, DelayTime only disposes the
        /// token.
        /// </summary>
        public bool StartDownloadItem
        {
            get { return (bool)GetValue(StartDownloadItemProperty); }
            set { SetValue(StartDownloadItemProperty, value); }
        }

        public static readonly DependencyProperty StartDownloadItemProperty =
            DependencyProperty.Register("StartDownloadItem", typeof(bool), typeof(ListBoxTreeItem), new PropertyMetadata(false));

        /// <summary>
        /// Example: the item is shown at 0 s and hidden at 0.4 s. Cancel makes Task.Delay throw,
        /// the empty catch swallows the exception, and nothing starts. If the item is shown again
        /// at 2 s and stays visible, StartDownloadItem becomes true at 3 s.
        /// </summary>
        public async void DelayTime(bool visible)
        {
            // The property is read on the UI thread because this method runs on a pool thread.
            if (await Dispatcher.InvokeAsync(()=> StartDownloadItem))
            {
                if (tokenSource != null)
                {
                    tokenSource.Dispose();
                    tokenSource = null;
                }

                return;
            }

            //запускаем скачивание если элемент виден в течение 1 секунды
            if (visible)
            {
                tokenSource = new CancellationTokenSource();
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(1), tokenSource.Token);
                    await Dispatcher.InvokeAsync(
                        () =>
                        {
                            StartDownloadItem = true;
                            IsVisibleChanged -= ListBoxTreeItem_IsVisibleChanged;
                        });
                }
                catch
                {
                }
            }
            else
            {
                tokenSource.Cancel();
            }
        }
    }
}
