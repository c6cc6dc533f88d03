// Stand-in for ZXing.Net.Mobile(.Forms): Result, scanning options, ZXingScannerView (the device's `scan <code>` calls SimulateScan) and ZXingDefaultOverlay
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing
{
    /// <summary>
    /// Imitates ZXing.Net.Mobile's scanning types: no camera is read, and a result arrives only
    /// when SimulateScan is called, which hands one Result to each live scanner view that is
    /// scanning and analysing; views are tracked through weak references and dead ones are pruned.
    /// The format enum keeps six of the library's formats, with the library's numbers.
    /// </summary>
    public enum BarcodeFormat { CODE_39 = 4, CODE_128 = 16, EAN_8 = 64, EAN_13 = 128, QR_CODE = 2048, UPC_A = 16384 }

    public sealed class Result
    {
        /// <summary>
        /// ZXing.Net's Result also carries raw bytes, result points and a timestamp; this one holds
        /// only the text and the format.
        /// </summary>
        public Result(string text, BarcodeFormat format)
        {
            Text = text;
            BarcodeFormat = format;
        }

        public string Text { get; }
        public BarcodeFormat BarcodeFormat { get; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
        public bool? TryHarder { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        static readonly List<WeakReference<ZXingScannerView>> Alive = new List<WeakReference<ZXingScannerView>>();

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public ZXingScannerView()
        {
            lock (Alive) Alive.Add(new WeakReference<ZXingScannerView>(this));
        }

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; }

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }

        /// <summary>Device hook (`scan <code>`): the camera reads a barcode; every live view that is scanning and analysing gets OnScanResult
        /// on the calling thread (the camera's thread on a phone). Returns how many views got it.</summary>
        public static int SimulateScan(string code, BarcodeFormat format = BarcodeFormat.CODE_128)
        {
            List<ZXingScannerView> views;
            lock (Alive)
            {
                Alive.RemoveAll(w => !w.TryGetTarget(out _));
                views = Alive.Select(w => w.TryGetTarget(out var v) ? v : null).Where(v => v != null && v.IsScanning && v.IsAnalyzing).ToList();
            }
            var result = new Result(code, format);
            foreach (var view in views) view.OnScanResult?.Invoke(result);
            return views.Count;
        }
    }

    /// <summary>The scanner's overlay: top and bottom texts and the flash button.</summary>
    public class ZXingDefaultOverlay : Grid
    {
        readonly Label _top = new Label(), _bottom = new Label();
        readonly Button _flash = new Button { Text = "Flash", IsVisible = false };

        public ZXingDefaultOverlay()
        {
            _flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(_flash, e);
            Children.Add(_top);
            Children.Add(_flash);
            Children.Add(_bottom);
        }

        public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

        public event FlashButtonClickedDelegate FlashButtonClicked;

        public string TopText { get => _top.Text; set => _top.Text = value; }
        public string BottomText { get => _bottom.Text; set => _bottom.Text = value; }
        public bool ShowFlashButton { get => _flash.IsVisible; set => _flash.IsVisible = value; }
    }
}
