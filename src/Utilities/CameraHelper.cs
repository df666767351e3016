/*
 * Wraps a DirectShow video capture device so a page can show a live preview and take a still photo
 * as a Base64 JPEG. The device starts lazily on the first CapturePhoto call. From then on, each
 * frame event replaces the stored bitmap under a lock and publishes a frozen WPF image as
 * PreviewSource. CapturePhoto encodes whichever frame is stored at that moment, RetakePhoto clears
 * the captured string and the preview, and StopCamera unsubscribes and releases the stored frame.
 * The lock guards the frame bitmap, which is shared between the capture thread and the caller.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;

namespace SchoolUI.Utilities
{
    public class CameraHelper
    {
        // =========================
        // PROPERTIES
        // =========================
        private FilterInfoCollection _videoDevices;
        private VideoCaptureDevice _videoSource;
        /// <summary>
        /// Holds this class's own copy of the most recent frame; it is disposed whenever it is
        /// replaced or the camera stops.
        /// </summary>
        private Bitmap _latestFrame;
        private readonly object _frameLock = new object();

        private bool _isCameraRunning = false;

        public ImageSource PreviewSource { get; private set; }
        public string CapturedBase64 { get; private set; }

        public bool CanCapture => _latestFrame != null;
        public bool CanRetake => !string.IsNullOrEmpty(CapturedBase64);

        // =========================
        // START CAMERA
        // =========================
        private void EnsureCamera()
        {
            // Repeated captures reuse the running device rather than opening another one.
            if (_isCameraRunning) return;

            _videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

            if (_videoDevices.Count == 0)
                throw new InvalidOperationException("No camera detected.");

            // Only the first enumerated video input device is used.
            _videoSource = new VideoCaptureDevice(_videoDevices[0].MonikerString);
            _videoSource.NewFrame += Video_NewFrame;
            _videoSource.Start();

            _isCameraRunning = true;
        }

        // =========================
        // FRAME HANDLER
        // =========================
        private void Video_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            using var stream = new MemoryStream();
            lock (_frameLock)
            {
                _latestFrame?.Dispose();
                // The frame is cloned before storing, so the stored bitmap is one this class owns
                // and may dispose.
                _latestFrame = (Bitmap)eventArgs.Frame.Clone();
                // Encoding happens inside the lock so the bitmap cannot be disposed by the next
                // frame or by StopCamera while it is being written.
                _latestFrame.Save(stream, ImageFormat.Bmp);
            }
            stream.Seek(0, SeekOrigin.Begin);

            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
            // memory stream disposed when the handler returns; Freeze lets the UI thread read an
            // image built on the capture thread.
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();

            PreviewSource = image;
        }

        // =========================
        // CAPTURE PHOTO
        // =========================
        public void CapturePhoto()
        {
            EnsureCamera();

            using var stream = new MemoryStream();
            lock (_frameLock)
            {
                // If no frame has arrived yet, the method returns and leaves CapturedBase64
                // unchanged.
                if (_latestFrame == null)
                    return;

                _latestFrame.Save(stream, ImageFormat.Jpeg);
            }
            CapturedBase64 = Convert.ToBase64String(stream.ToArray());
        }

        // =========================
        // RETAKE
        // =========================
        public void RetakePhoto()
        {
            CapturedBase64 = null;
            PreviewSource = null;
        }

        // =========================
        // CALL WHEN PAGE CLOSES
        // =========================
        public void StopCamera()
        {
            if (_videoSource != null && _videoSource.IsRunning)
            {
                _videoSource.SignalToStop();
                _videoSource.NewFrame -= Video_NewFrame;
            }

            // Clearing the flag makes a later CapturePhoto open the device again.
            _isCameraRunning = false;
            lock (_frameLock)
            {
                _latestFrame?.Dispose();
                _latestFrame = null;
            }
        }
    }
}
