/*
 * Checks two 13-digit numeric identifiers against three mod-11 check digits, then derives a kind
 * and a price from them; the identifiers come in separately or as the first 26 characters of one
 * scanned string. Generate runs checkSum and calls fill_info only on success. On failure,
 * errorMessage keeps a message, IsOK is false, Price is 0, and Shenase, PayShenase and KindName
 * are null.
 */
using LormeTor.App_Code;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LormeTor.Models
{
    public class Ghabz
    {
        string shenase, payShenase;
        long price;
        int kind_no;
        string kind;
        string errorMessage;

        public long Price { get => price; }
        public string KindName { get => kind; }
        public int KindCode { get => kind_no; }
        public string Shenase { get => shenase; }
        public string PayShenase { get => payShenase; }
        public bool IsOK { get => errorMessage == ""; }
        public string ErrorMesssage { get => errorMessage; }
        public Ghabz(string _barcodeReader)
        {
            // Characters 0–12 and 13–25 become the two identifiers; a string under 26 characters
            // makes Substring throw.
            Generate(_barcodeReader.Substring(0,13), _barcodeReader.Substring(13, 13));
        }
        public Ghabz(string _shenase,string _payShenase)
        {
            Generate(_shenase, _payShenase);
        }
        private void Generate(string _shenase, string _payShenase)
        {
            errorMessage = "";
            // checkSum still rejects any value that General.fullWithChar leaves at a length other
            // than 13.
            _shenase = General.fullWithChar(_shenase, 13, true, '0');
            _payShenase = General.fullWithChar(_payShenase, 13, true, '0');
            if (!checkSum(_shenase, _payShenase)) return;
            fill_info(_shenase, _payShenase);
        }
        private bool checkSum(string sh, string pa)
        {
            int[] sh_ste = { 2, 3, 4, 5, 6, 7 };
            if (!General.isNumeric(sh))
            {
                errorMessage = "شناسه دارای کاراکتر نامعتبر است"; 
                return false;
            }
            if (sh.Length != 13)
            {
                errorMessage = "طول شناسه نامعتبر است";
                return false;
            }
            if (!General.isNumeric(pa))
            {
                errorMessage = "شناسه پرداخت دارای کاراکتر نامعتبر است";
                return false;
            }
            if (pa.Length != 13)
            {
                errorMessage = "طول شناسه پرداخت نامعتبر است";
                return false;
            }
            string sh_r = General.Reverse(sh), pay_r = General.Reverse(pa);
            int cul = 0;
            for (int i = 1; i < sh_r.Length; i++)
            {
                // Weights (i+1)%8 + 2*((i+1)/8) give 2..7 for i=1..6 and again 2..7 for i=7..12.
                int tedat = (i + 1) % 8;
                int kharej = (i + 1) / 8;
                int tekCharInt = Convert.ToInt32(sh_r[i].ToString());
                cul += (Convert.ToInt32(sh_r[i].ToString()) * (tedat + (kharej * 2)));
            }
            // The check digit is 11 - sum%11, with 10 and 11 turned into 0: sum 60 gives 11-5=6,
            // and sum 55 gives 0.
            cul %= 11;
            cul = 11 - cul;
            if (cul > 9) cul = 0;
            if (cul != Convert.ToInt16(sh_r[0].ToString())) { errorMessage = "شناسه قبض صحیح نیست"; return false; }
            cul = 0;
            // Skips the last two digits; weights i%8 + 2*(i/8) run 2..7 then 2..6, and the result
            // must match the second-to-last digit.
            for (int i = 2; i < pay_r.Length; i++)
            {
                int tedat = i % 8;
                int kharej = i / 8;
                int tekCharInt = Convert.ToInt32(pay_r[i].ToString());
                cul += Convert.ToInt32(pay_r[i].ToString()) * (tedat + (kharej * 2));
            }
            cul %= 11;
            cul = 11 - cul;
            if (cul > 9) cul = 0;
            if (cul != Convert.ToInt32(pay_r[1].ToString())) { errorMessage = "شناسه پرداخت صحیح نیست"; return false; };
            //  ------------------ Sum of All
            for (int i = 0; i < pa.Length && pa[i] == '0'; pa = pa.Remove(0, 1)) ;
            string total = sh + pa;
            // After reversing, index 0 is the final digit of the second identifier, which is
            // checked against weights 2 to 7 cycling over all the other digits.
            total = General.Reverse(total);
            cul = 0;
            for (int i = 1; i < total.Length; i++)
            {
                cul += Convert.ToInt32(total[i].ToString()) * (sh_ste[((i - 1) % 6)]);
            }
            cul %= 11;
            cul = 11 - cul;
            if (cul > 9) cul = 0;
            if (cul != Convert.ToInt32(total[0].ToString())) { errorMessage = "اطلاعات قبض صحیح نیست"; return false; };
            return true;
        }
        private void fill_info(string sh, string pa)
        {
            shenase = sh;
            payShenase = pa;
            // The second-to-last digit picks the kind; digits outside 1 to 6 still fill the fields
            // but set an error, so IsOK is false.
            kind_no = Convert.ToInt16(sh[sh.Length - 2].ToString());
            switch (kind_no)
            {
                case 1: kind = "آب"; break;
                case 2: kind = "برق"; break;
                case 3: kind = "گاز"; break;
                case 4: kind = "تلفن"; break;
                case 5: kind = "تلفن همراه"; break;
                case 6: kind = "شهرداری"; break;
                default: kind = " نا شناخته "; errorMessage = "قبض نا شناخته"; break;
            }
             // First 8 digits times 1000: "0000123400150" gives 1234, so Price is 1,234,000.
             price = Convert.ToInt64(pa.Substring(0, 8)) * 1000;
        }
    }
}
