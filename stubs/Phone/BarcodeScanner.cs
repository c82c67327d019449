// Stand-in for the ZXing.Net.Mobile package (not served here): the phone's camera. Scan waits
// for the phone's `scan TEXT` (or `cancel`) and answers the served ZXing.Net's Result.
using System.Threading.Tasks;
using Phone;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }

    public class MobileBarcodeScanner
    {
        public void AutoFocus()
        {
        }

        public async Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            string text = await Handset.Current.Camera.Open();
            return text == null ? null : new Result(text, null, null, BarcodeFormat.ITF);
        }
    }
}
