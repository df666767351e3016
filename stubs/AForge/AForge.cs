// Stand-in for AForge's camera classes (AForge.Video, AForge.Video.DirectShow), which cannot be had
// here: no package registry reached serves them, and they drive a DirectShow camera device. It has
// just the members src/Utilities/CameraHelper.cs calls. It finds no camera device (the collection is
// always empty), so nothing is ever started and no frame is ever raised.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) => Frame = frame;

        public Bitmap Frame { get; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        // CLSID_VideoInputDeviceCategory
        public static readonly Guid VideoInputDevice = new("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString) => MonikerString = monikerString;

        public string MonikerString { get; }
    }

    public class FilterInfoCollection
    {
        private readonly List<FilterInfo> _devices = new();

        public FilterInfoCollection(Guid category)
        {
            // No camera device can be enumerated here: the collection stays empty.
        }

        public int Count => _devices.Count;

        public FilterInfo this[int index] => _devices[index];
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public bool IsRunning { get; private set; }

        public event NewFrameEventHandler? NewFrame;

        public void Start()
        {
            // No device to open: nothing runs and NewFrame is never raised.
        }

        public void SignalToStop() => IsRunning = false;
    }
}
