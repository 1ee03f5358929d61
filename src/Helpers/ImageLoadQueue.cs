/*
 * Loads pictures into WPF Image controls on one background thread. Queue pushes a request that
 * holds the control only through a weak reference, then wakes the worker, which pops the newest
 * request first. The worker reads application resources, local files (scaled down at decode time)
 * or HTTP/HTTPS addresses. Web files are downloaded asynchronously to temp files and cached by
 * lowercased address, and concurrent requests for one address are merged into the first. Results
 * are frozen and passed to a dispatcher, where the old source's stream is disposed before the new
 * bitmap is set and the callback runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NortaRix.Lib.WPF.Helpers
{
    public static class ImageLoadQueue
    {
        #region 字段
        /// <summary>
        /// Queue sets this event after each push, and the worker waits on it only when the stack is
        /// empty. A Set made while the worker is busy is remembered, so the next WaitOne returns at
        /// once.
        /// </summary>
        private static AutoResetEvent autoEvent;

        /// <summary>
        /// A stack, so the most recently queued request is loaded first. This suits a scrolling
        /// list, where the newest requests belong to controls that are now visible.
        /// </summary>
        private static readonly ConcurrentStack<ImageQueueInfo> Stacks;

        /// <summary>
        /// These are kept as typed delegates so that Dispatcher.Invoke and BeginInvoke can pass the
        /// request and bitmap as arguments.
        /// </summary>
        private static readonly Action<ImageQueueInfo, BitmapImage> imageLoadCompletedAction;

        /// <summary>
        /// 释放旧的图片资源
        /// </summary>
        private static readonly Action<ImageQueueInfo> disposeOldImageAcion;

        /// <summary>
        /// 存储下载成功的网络链接图片地址
        /// </summary>
        private static readonly Dictionary<string, string> dictNetCachedFile = new Dictionary<string, string>();

        /// <summary>
        /// 存储正在下载的网络链接图片地址，防止重复下载
        /// </summary>
        private static readonly Dictionary<string, ImageQueueInfo> downloadingDict = new Dictionary<string, ImageQueueInfo>();

        #endregion

        #region 构造函数
        /// <summary>
        /// The static constructor runs once, so exactly one worker thread exists. The thread is a
        /// background thread and does not keep the process alive.
        /// </summary>
        static ImageLoadQueue()
        {
            imageLoadCompletedAction = ImageLoadCompleted;
            disposeOldImageAcion = DisposeOldImage;
            Stacks = new ConcurrentStack<ImageQueueInfo>();
            autoEvent = new AutoResetEvent(false);

            new Thread(DownloadImage)
            {
                Name = "下载图片",
                IsBackground = true,
            }.Start();
        }
        #endregion

        #region 处理方法
        /// <summary>
        /// The worker loop never returns. Each popped request produces at most one completion post
        /// from this loop. Web downloads finish later in Wc_DownloadFileCompleted.
        /// </summary>
        private static void DownloadImage()
        {
            while (true)
            {
                Image img;
                if (Stacks.TryPop(out var t))
                {
                    img = null;
                    // If the control has already been collected, the request is dropped without
                    // any callback.
                    if (t.image?.TryGetTarget(out img) != true) { continue; }
                    BitmapImage bitmapImage = null;
                    try
                    {
                        // A malformed address fails here, inside the try, like any other request.
                        Uri uri = new Uri(t.url, UriKind.RelativeOrAbsolute);
                        // This is a synchronous Invoke, so the previous bitmap's stream is
                        // released on the UI thread before the new file or resource is opened.
                        img.Dispatcher.Invoke(disposeOldImageAcion, t);

                        // A relative address is treated as an application resource. OnLoad reads
                        // the whole stream during EndInit.
                        if (!uri.IsAbsoluteUri)
                        {
                            bitmapImage = new BitmapImage();
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.BeginInit();
                            bitmapImage.StreamSource = Application.GetResourceStream(uri).Stream;
                            bitmapImage.EndInit();
                        }
                        else if ("http".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase) || "https".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                        {
                            lock (dictNetCachedFile)
                            {
                                // The cache is emptied on the next web lookup once it holds more
                                // than 1000 entries, so it never grows without limit.
                                if (dictNetCachedFile.Count > 1000)
                                {
                                    dictNetCachedFile.Clear();
                                }
                                // The file must still exist. A temp file deleted since it was
                                // cached falls through to a new download.
                                if (dictNetCachedFile.TryGetValue(uri.ToString().ToLower(), out var path) && File.Exists(path))
                                {
                                    bitmapImage = new BitmapImage();
                                    // With no caching, the file stream stays open behind the
                                    // bitmap until DisposeOldImage or ImageLoadCompleted disposes
                                    // it. FileShare.Delete lets the file be deleted while it is
                                    // open.
                                    bitmapImage.CacheOption = BitmapCacheOption.None;
                                    bitmapImage.BeginInit();
                                    bitmapImage.StreamSource = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
                                    bitmapImage.EndInit();
                                }
                            }

                            if (bitmapImage == null)
                            {
                                bool isExist = false;
                                // If the same address is already downloading, this request joins
                                // that entry's sameQueue and the loop moves on. The finished
                                // download will serve it.
                                AddToDownloadingDict(t, ref isExist);
                                if (isExist) { continue; }
                                System.Net.WebClient wc = new System.Net.WebClient();
                                wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                                var filepath = LibHelper.NewTempFilePath();
                                // The token is read by index in Wc_DownloadFileCompleted: 0 is the
                                // lowercased cache key, 1 is the temp path, and 2 is the request.
                                // After the download starts, bitmapImage is still null, so the
                                // control's source is cleared until the download completes.
                                wc.DownloadFileAsync(uri, filepath, new object[] {
                                    uri.ToString().ToLower(),
                                    filepath,
                                    t
                                });

                            }
                        }
                        else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase) || LibHelper.IsDriveLetterPath(uri.AbsolutePath))
                        {
                            // Percent-escapes such as %20 are decoded back to the characters of
                            // the file path; a plus sign stays a plus sign.
                            string path = Uri.UnescapeDataString(uri.AbsolutePath);
                            if (File.Exists(path))
                            {
                                bitmapImage = new BitmapImage();
                                bitmapImage.CacheOption = BitmapCacheOption.Default;
                                bitmapImage.BeginInit();
                                // System.Drawing.Bitmap is used here only to read the picture's
                                // size. It is disposed before the stream for the BitmapImage
                                // opens.
                                using (var bm = new System.Drawing.Bitmap(path))
                                {
                                    // Wider pictures are capped at 1920 wide, with the height kept
                                    // in proportion. For example, 4000x3000 decodes at 1920x1440.
                                    if (bm.Width > bm.Height)
                                    {
                                        if (bm.Width > 1920)
                                        {
                                            bitmapImage.DecodePixelWidth = 1920;
                                            bitmapImage.DecodePixelHeight = (int)(bm.Height * (bitmapImage.DecodePixelWidth * 1d / bm.Width));
                                        }
                                    }
                                    else if (bm.Height >= bm.Width)
                                    {
                                        // Taller or square pictures are capped at 1080 high. For
                                        // example, 1000x2000 decodes at 540x1080, and 1500x1500
                                        // decodes at 1080x1080.
                                        if (bm.Height > 1080)
                                        {
                                            bitmapImage.DecodePixelHeight = 1080;
                                            bitmapImage.DecodePixelWidth = (int)(bm.Width * (bitmapImage.DecodePixelHeight * 1d / bm.Height));
                                        }
                                    }
                                }
                                //直接读文件流比打开文件要快得多
                                bitmapImage.StreamSource = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
                                bitmapImage.EndInit();
                            }
                        }

                        if (bitmapImage != null)
                        {
                            // The bitmap was built on the worker thread. Freezing it lets the UI
                            // thread use it.
                            if (bitmapImage.CanFreeze)
                            {
                                bitmapImage.Freeze();
                            }
                            img.Dispatcher.BeginInvoke(imageLoadCompletedAction, t, bitmapImage);
                        }
                        else
                        {
                            // A null result still posts a completion. ImageLoadCompleted then
                            // clears the control's source, but it does not call the callback.
                            img.Dispatcher.BeginInvoke(imageLoadCompletedAction, t, null);
                        }
                    }
                    catch (Exception)
                    {
                        // This covers any failure while loading. The callback gets false on the UI
                        // thread, the weak target is cleared, and any download entry for the
                        // request is released. A failing BeginInvoke is swallowed.
                        try
                        {
                            if (img == null) { continue; }
                            bitmapImage = null;
                            img.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (img != null)
                                {
                                    t.callBack?.Invoke(false, img, t.url, null);
                                }
                                t.image.SetTarget(null);
                                RemoveOneFromDownloadingQueue(t);
                            }));
                        }
                        catch (Exception) { }
                        continue;
                    }
                }
                // The loop blocks only when nothing is left to pop. Otherwise it pops the next
                // request at once.
                if (Stacks.Count <= 0)
                {
                    Debug.Print("加载完毕");
                    autoEvent.WaitOne();//阻塞等待查阅信号
                }
            }
        }

        /// <summary>
        /// 存储正在下载的网络链接图片地址，防止重复下载
        /// </summary>
        private static void AddToDownloadingDict(ImageQueueInfo info, ref bool isExist)
        {
            // For a known address, the first request stays the dictionary entry, and later
            // requests go into its sameQueue, which is created on first use.
            if (info == null) { return; }
            lock (downloadingDict)
            {
                if (downloadingDict.TryGetValue(info.url.ToLower(), out var temp))
                {
                    isExist = true;
                    var list = temp.sameQueue;
                    if (list == null) { temp.sameQueue = list = new List<ImageQueueInfo>(3); }
                    else if (list.Contains(temp)) { return; }
                    list.Add(info);//存储与该下载链接相同的
                    return;
                }
                else
                {
                    isExist = false;
                    downloadingDict.Add(info.url.ToLower(), info);//存储新链接
                }
            }
        }

        /// <summary>
        /// 存储正在下载的网络链接图片地址，防止重复下载
        /// </summary>
        private static void RemoveOneFromDownloadingQueue(ImageQueueInfo info)
        {
            // A merged request is removed from the entry's sameQueue, and the key goes once that
            // list is empty. The entry itself, or an entry without a list, is removed directly.
            if (info == null) { return; }
            lock (downloadingDict)
            {
                if (downloadingDict.TryGetValue(info.url.ToLower(), out var temp))
                {
                    var list = temp.sameQueue;
                    if (list != null && temp != info)
                    {
                        var key = info.url.ToLower();
                        if (list.Remove(info))
                        {
                            if (list.Count < 1)
                            {
                                downloadingDict.Remove(key);
                            }
                        }
                    }
                    else
                    {
                        downloadingDict.Remove(info.url.ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// The completion handler may run on a thread other than the UI thread, so all control
        /// updates go through a dispatcher. The WebClient is unhooked and disposed first on every
        /// path.
        /// </summary>
        private static void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            object[] userToken = e.UserState as object[];
            string filePath = userToken[1].ToString();
            WebClient wc = sender as WebClient;
            if (wc != null)
            {
                wc.DownloadFileCompleted -= Wc_DownloadFileCompleted;
                wc.Dispose();
            }
            // On an error or a cancel, only this request is released. Requests merged into it get
            // no completion call from this handler.
            if (e.Error != null)
            {
                LibHelper.DeleteFile(filePath);
                RemoveOneFromDownloadingQueue(userToken[2] as ImageQueueInfo);
                return;
            }
            if (e.Cancelled)
            {
                RemoveOneFromDownloadingQueue(userToken[2] as ImageQueueInfo);
                return;
            }
            ImageQueueInfo info = null;
            try
            {

                info = userToken[2] as ImageQueueInfo;
                Image img = null;
                // A collected first Image still caches the file and serves the merged requests.
                info.image?.TryGetTarget(out img);
                var key = userToken[0].ToString();
                if (!File.Exists(filePath)) { return; }
                // When the returned bitmap has a side equal to the value passed in, it is saved to
                // a new GUID-named file in the same folder. The downloaded file is then deleted,
                // and the cache points at the new file.
                using (var bitmap = LibHelper.GetThumbnailBitmap(filePath, 402))
                {
                    if (bitmap.Width == 402 || bitmap.Height == 402)
                    {
                        var oldFilePath = filePath;
                        var dic = Path.GetDirectoryName(filePath);
                        filePath = Path.Combine(dic, Guid.NewGuid().ToString("N"));
                        bitmap.Save(filePath);
                        LibHelper.DeleteFile(oldFilePath);
                    }
                }
                lock (dictNetCachedFile)
                {
                    // Later requests for this address are served from this file without
                    // downloading again.
                    dictNetCachedFile[key] = filePath;
                }
                BitmapImage bitmapImage = null;
                if (File.Exists(filePath))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.CacheOption = BitmapCacheOption.None;
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
                    bitmapImage.EndInit();
                }
                if (bitmapImage.CanFreeze)
                {
                    bitmapImage.Freeze();
                }
                // If the first control was collected, the application's dispatcher is used
                // instead.
                var dis = img?.Dispatcher ?? Application.Current.Dispatcher;
                dis.BeginInvoke(imageLoadCompletedAction, info, bitmapImage);
                lock (downloadingDict)
                {
                    if (downloadingDict.TryGetValue(info.url.ToLower(), out var entry))
                    {
                        var list = entry.sameQueue;
                        if (list != null)
                        {
                            // Every merged request is given the same frozen bitmap. Posting each
                            // one separately runs ImageLoadCompleted for each control.
                            foreach (var item in list)
                            {
                                dis.BeginInvoke(imageLoadCompletedAction, new object[] { item, bitmapImage });
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Whatever the outcome, the address entry and its merged list are removed, so the
                // next request for it goes through the cache or a new download.
                if (info != null)
                {
                    lock (downloadingDict)
                    {
                        if (downloadingDict.TryGetValue(info.url.ToLower(), out var entry))
                        {
                            entry.sameQueue?.Clear();
                            downloadingDict.Remove(info.url.ToLower());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This runs on the UI thread through Invoke. It releases the file or resource stream held
        /// by the control's current bitmap.
        /// </summary>
        private static void DisposeOldImage(ImageQueueInfo t)
        {
            Image img = null;
            if (t.image?.TryGetTarget(out img) != true) { return; }
            if (img.Source is BitmapImage temp)
            {
                temp.StreamSource?.Dispose();
            }
        }

        /// <summary>
        /// This runs on the UI thread. After success, the weak target is cleared, so any later
        /// completion posted for the same request returns early. A null bitmap leaves the reference
        /// intact.
        /// </summary>
        private static void ImageLoadCompleted(ImageQueueInfo t, BitmapImage bitmapImage)
        {
            Image img = null;
            if (t.image?.TryGetTarget(out img) != true) { return; }
            if (img.Source is BitmapImage temp)
            {
                temp.StreamSource?.Dispose();
            }
            img.Source = bitmapImage;
            if (bitmapImage == null) { return; }
            t.callBack?.Invoke(true, img, t.url, bitmapImage);
            t.image.SetTarget(null);
        }

        /// <summary>
        /// Call this from the control's thread. A null control is ignored. A null or empty address
        /// only clears the control's current picture.
        /// </summary>
        public static void Queue(Image img, string url, Action<bool, Image, string, BitmapImage> callBack)
        {
            if (img == null) { return; }
            if (string.IsNullOrEmpty(url))
            {
                img.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (img.Source is BitmapImage temp)
                    {
                        temp.StreamSource?.Dispose();
                    }
                    img.Source = null;
                }));
                return;
            }
            Stacks.Push(new ImageQueueInfo() { url = url, image = new WeakReference<Image>(img), callBack = callBack });
            autoEvent.Set();
        }
        #endregion

        #region 其他
        /// <summary>
        /// One load request. sameQueue is used only on the entry in downloadingDict, and it holds
        /// later requests for the same address.
        /// </summary>
        private class ImageQueueInfo
        {
            public WeakReference<Image> image { get; set; }
            public string url { get; set; }
            public Action<bool, Image, string, BitmapImage> callBack;
            public List<ImageQueueInfo> sameQueue;
        }
        #endregion
    }
}
