/*
 * Subscribes to the aggregator's messages in its constructor, stores what each message carries and
 * raises the matching event. The view then reads the new state from the properties when the event
 * arrives.
 */
using System;
using Weldelix.EventAggregator;
using Reader.Events;
using Reader.Helpers;

namespace Reader.ViewModels
{
    /// <summary>
    /// Keeps what the messages report and tells the view through its events, which are raised on
    /// the publishing thread.
    /// </summary>
    public class ReaderViewModel
    {
        public bool IsBusy { get; private set; }
        public string BookFileName { get; private set; }
        public int ReadingSpeed { get; private set; }
        public DownloadProgressMessage Download { get; private set; }

        public event EventHandler BusyChanged;
        public event EventHandler DocumentLoaded;
        public event EventHandler BookReady;
        public event EventHandler DownloadProgress;

        public ReaderViewModel(IEventAggregator eventAggregator)
        {
            eventAggregator.Subscribe<SetBusyMessage>(m =>
            {
                IsBusy = m.IsBusy;
                this.RaiseEvent(BusyChanged);
            });
            eventAggregator.Subscribe<DocumentLoadedMessage>(m =>
            {
                // A message whose IsLoaded is false raises nothing.
                if (m.IsLoaded) this.RaiseEvent(DocumentLoaded);
            });
            eventAggregator.Subscribe<BookReadyMessage>(m =>
            {
                // The file name is stored even when the book is not ready, but BookReady is raised
                // only when it is.
                BookFileName = m.BookFileName;
                if (m.IsReady) this.RaiseEvent(BookReady);
            });
            // The reading speed is stored without raising any event, so the view sees it only when
            // it reads the property.
            eventAggregator.Subscribe<ReadingSpeedMessage>(m => ReadingSpeed = m.Speed);
            eventAggregator.Subscribe<DownloadProgressMessage>(m =>
            {
                // The published object itself is kept, so later changes the publisher makes to it
                // also show through Download.
                Download = m;
                this.RaiseEvent(DownloadProgress);
            });
        }
    }
}
