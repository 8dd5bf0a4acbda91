/*
 * Queues clipboard data items announced by a new-item event and uploads them on a fixed pool of
 * long-running background workers. Initialize registers the instance as a container-controlled
 * singleton, creates the blocking queue, starts the workers and only then subscribes, so the event
 * handler merely wraps each item and enqueues it. Each worker takes items off the queue,
 * dispatches by content type to the image or text upload, and completes the item's
 * TaskCompletionSource with the item or the exception. An image is first written as a blob, its
 * returned string becomes the item's text, and that text then goes through the text upload.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;
using DalveTro.Common.Azure;
using static DalveTro.Common.Azure.DalveTroCloudApp;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Properties;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Services
{
    public class AzureUploadService : IModule
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Shared by the event handler, which adds, and every worker, which takes; the blocking
        /// collection lets both sides run concurrently without locking here.
        /// </summary>
        private BlockingCollection<TaskCompletionItem<ClipboardDataItem>> _uploadQueue;

        /// <summary>
        /// Register this service instance. Subscribe to Events.
        /// </summary>
        public void Initialize()
        {
            UnityContainer.RegisterInstance(this, new ContainerControlledLifetimeManager());

            // Created before the workers start and before subscribing, otherwise a worker or the
            // handler would touch a null queue.
            _uploadQueue = new BlockingCollection<TaskCompletionItem<ClipboardDataItem>>();

            // With a configured count of zero no worker runs, and enqueued items stay in the queue
            // without being uploaded.
            for (int i = 0; i < Settings.Default.UploadQueueWorkerThreadCount; i++)
            {
                // LongRunning is a hint for a dedicated thread, because each worker spends its
                // life blocked waiting on the queue.
                Task.Factory.StartNew(UploadDataItemThread, TaskCreationOptions.LongRunning);
            }

            // BackgroundThread delivers the event on a pool thread rather than the publisher's;
            // the true argument keeps a strong reference to the handler.
            EventAggregator.GetEvent<NewClipboardDataItemCreatedEvent>().Subscribe(OnClipboardDataAvailableEvent, ThreadOption.BackgroundThread, true);
        }

        /// <summary>
        /// Registered Event handler.
        /// 
        /// Add the incoming data item to a queue and work on it in a background thread.
        /// </summary>
        /// <param name="dataItem"></param>
        private void OnClipboardDataAvailableEvent(ClipboardDataItem dataItem)
        {
            var completionItem = new TaskCompletionItem<ClipboardDataItem>(dataItem);

            _uploadQueue.Add(completionItem);
        }

        private async void UploadDataItemThread()
        {
            // Blocks while the queue is empty and removes each item it yields, so every item is
            // handled by one worker only; the loop ends only once the collection is marked
            // complete for adding.
            foreach (TaskCompletionItem<ClipboardDataItem> completionItem in _uploadQueue.GetConsumingEnumerable())
            {
                try
                {
                    // A failure is routed to the item's completion source instead of escaping, so
                    // one bad item does not stop the worker.
                    await UploadDataItem(completionItem.Value);
                    completionItem.TaskCompletionSource.SetResult(completionItem.Value);
                }
                catch (Exception e)
                {
                    completionItem.TaskCompletionSource.SetException(e);
                }
            }
        }

        private async Task UploadDataItem(ClipboardDataItem dataItem)
        {
            // The five text-like types share the text upload; any other type throws, and the
            // worker's catch turns that into a faulted completion.
            switch (dataItem.ContentType)
            {
                case DalveTroContentType.Image:
                    await UploadImageItem(dataItem);
                    break;

                case DalveTroContentType.RichTextChrome:
                case DalveTroContentType.RichTextIE:
                case DalveTroContentType.RichTextWord:
                case DalveTroContentType.RichTextUnknown:
                case DalveTroContentType.Text:
                    await UploadTextItem(dataItem);
                    break;

                default:
                    throw new NotImplementedException("The ContentType for the ClipboardDataItem is not a supported data type for uploading");
            }
        }

        /// <summary>
        /// Perform the database upload for this data item.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private async Task UploadTextItem(ClipboardDataItem dataItem)
        {
            WriteClipboardContentResponse response = await ClipboardItem.WriteText(dataItem);

            // A null response skips reclassification; for example, an item sent as RichTextChrome
            // and answered with Text publishes both so listeners can update the item's type.
            if (response != null && response.Type != dataItem.ContentType)
            {
                var reclassifiedEventArgs = new ReclassifiedDataItemEventArgs(dataItem, response);

                EventAggregator.GetEvent<ClipboardDataItemReclassifiedEvent>().Publish(reclassifiedEventArgs);
            }
        }

        /// <summary>
        /// Perform the upload for an image item.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        private Task UploadImageItem(ClipboardDataItem dataItem)
        {
            var imageDataItem = dataItem as ClipboardImageDataItem;

            // The as cast yields null for an item tagged Image that is not an image item, which is
            // thrown here before any write starts.
            if (imageDataItem == null)
            {
                throw new NullReferenceException();
            }

            // ContinueWith returns a Task wrapping the inner text upload; Unwrap makes awaiting this
            // wait for the text upload too, so the caller sees failures of either write.
            return ClipboardItem.WriteBlob(imageDataItem, imageDataItem.Image.ToByteArray()).ContinueWith(task =>
            {
                // Reading Result rethrows a failed blob write, and an empty result throws, so
                // either case faults the returned task.
                if (string.IsNullOrEmpty(task.Result))
                {
                    throw new NullReferenceException();
                }

                // Storing the blob write's string as the item's text makes the following text
                // upload record it.
                imageDataItem.Text = task.Result;

                return UploadTextItem(imageDataItem);
            }).Unwrap();
        }
    }
}
