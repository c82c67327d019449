/*
 * Static string and number helpers: digit grouping, swapping between ASCII and Persian digits,
 * digit-only checks, padding and reversing, and a SHABA check that runs the IBAN mod-97 test. It
 * also holds two rules for a Hesab transfer, the Havaleh checks and the Karmozd fee tiers. The
 * helpers keep no shared state, and checkShaba builds on isNumeric and ControlBAN_SHABA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LormeTor.Models;
namespace LormeTor.App_Code
{
    public class General
    {
        /// <summary>
        /// Inserts csplit every lenSplit characters, counting from the right end. For "1234567" it
        /// inserts at 4 and then at 1, giving "1,234,567". When the length is an exact multiple,
        /// one fewer insert is made, so "123456" becomes "123,456" with no leading separator.
        /// </summary>
        public static string spliter (string input, int lenSplit = 3, string csplit = ",", bool replace = true)
        {
            
            string output = input;
            if (replace)
                output = output.Replace(csplit, ""); 

            int strLenth = output.Length;
            int startFrom = strLenth - lenSplit;
            int finaleax = 0;
            if (strLenth % lenSplit == 0)
                finaleax = 1;

            for (int i = 0; i < strLenth / lenSplit - finaleax; i++)
            {
                output = output.Insert(startFrom, csplit);
                startFrom = startFrom - lenSplit;
            }
            

            return output;
        }

        /// <summary>
        /// Maps each ASCII digit to the Persian digit at the same index in faNum. Every other
        /// character is copied unchanged.
        /// </summary>
        public static string changeNumbersToPersian(string input)
        {
            string enNum = "1234567890";
            string faNum = "۱۲۳۴۵۶۷۸۹۰";
            string output = "";
            for (int i = 0; i < input.Length; i++)
            {
                if (enNum.Contains(input[i].ToString()))
                    output += faNum[enNum.IndexOf(input[i])].ToString();
                else
                    output += input[i].ToString();
            }
            return output;
        }
        public static string changeNumbersToEnglish(string input)
        {
            string enNum = "1234567890";
            string faNum = "۱۲۳۴۵۶۷۸۹۰";
            string output = "";
            for (int i = 0; i < input.Length; i++)
            {
                if (faNum.Contains(input[i].ToString()))
                    output += enNum[faNum.IndexOf(input[i])].ToString();
                else
                    output += input[i].ToString();
            }
            return output;
        }

        /// <summary>
        /// Char.IsDigit accepts any Unicode decimal digit, so Persian digits pass too. An empty
        /// string returns true.
        /// </summary>
        public static bool isNumeric(string input)
        {
            string str = input; 
            foreach(char c in str)
            {
                if (!Char.IsDigit(c)) return false;
            }
            return true;
        }
        public static bool isNumeric(string input, char except)
        {
            string str = input;
            foreach (char c in str)
            {
                if (!Char.IsDigit(c))
                    if (c != except)
                        return false;
            }
            return true;
        }

        /// <summary>
        /// Checks are ordered so the mod-97 conversion only runs on a string of exactly 24 digits
        /// after "IR".
        /// </summary>
        public static bool checkShaba(string shaba)
        { 
            if (shaba.Length != 26)
                return false;
            if (shaba.Substring(0, 2) != "IR")
                return false;
            if (!(General.isNumeric(shaba.Remove(0, 2))))
                return false;
            if (!(General.ControlBAN_SHABA(shaba)))
                return false;
            return true;
        }
          
        public static bool ControlBAN_SHABA(string SHABA)
        {

            // Follows the IBAN mod-97 rule: the account digits come first, then "1827" (the
            // letters I=18, R=27), then the two check digits. A valid number leaves remainder 1.
            if ((Convert.ToDecimal(SHABA.Substring(4) + "1827" + SHABA.Substring(2, 2)) % 97) == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Pads with full on the left when first is true, otherwise on the right, up to lentgh. A
        /// longer input is cut to its first lentgh characters, and null is treated as empty.
        /// </summary>
        public static string fullWithChar(string inputStr, int lentgh, Boolean first, char full)
        {
            if (inputStr == null)
                inputStr = "";
            if (inputStr.Length > lentgh)
                return inputStr.Substring(0, Math.Max(lentgh, 0));
            int numChar = lentgh - (inputStr.Length);
            for (int i = 0; i < (numChar); i++)
            {
                if (first)
                    inputStr = full.ToString() + inputStr;
                else
                    inputStr = inputStr + full.ToString();
            }
            return inputStr;
        }

        public static string Reverse(string str)
        {
            Char[] ch = str.ToCharArray();
            System.Array.Reverse(ch);
            return new string(ch);
        }

        /// <summary>
        /// The first failing rule wins, so an overdrawn balance is reported before the maximum or
        /// minimum limits. "OK" is returned only when every check passes.
        /// </summary>
        public static string HavalehLocalCheck(string type, long price, Hesab hesabFrom)
        {
            if (price > hesabFrom.Mojoodi)
                return "موجودی جهت انجام حواله کافی نیست"; 
            if (price > hesabFrom.MaxHavaleh)
                return "مبلغ حواله بیشتر از سقف مجاز است";
            if (type == "HAVALEH_CARD" && price < 100000)
                return "حداقل مبلغ حواله به کارت شتاب 100,000 ريال میباشد";
            if (price < 10000)
                return "حداقل مبلغ حواله 10,000 ريال می باشد";
            return "OK";
        }

        /// <summary>
        /// The fee is 5000 up to 10,000,000, then 2000 more for each further started block of
        /// 10,000,000. For 25,000,000 that is 5000 + 2000 + 2000 = 9000, and for 20,000,000 it is
        /// 7000.
        /// </summary>
        public static long getKarmozd(long price)
        {
            long final = 5000;
            if (price <= 10000000)
                return final;
            final += ((price/10000000)-1) * 2000;
            final += (price % 10000000) > 0 ? 2000 : 0;

            return final;
        }

    }
}
