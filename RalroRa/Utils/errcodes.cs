/*
 * Maps numeric error codes, given as strings, to localized messages held in the WPF application's
 * resources. The table is filled once, when the class is first used, and GetStringByKey scans it
 * linearly up to a null sentinel row, returning an empty string for unknown codes.
 */
using System;
using System.Windows;

namespace RalroRa.Utils
{
    static class errcodes
    {
        /// <summary>
        /// Each row holds a code and its message text. Every FindResource call runs in the static
        /// initializer, so Application.Current must exist at first use and each strErr key must be
        /// defined; a missing key throws, and the class then fails with TypeInitializationException
        /// on every later use. Messages are captured once, so resources changed afterwards are not
        /// seen. Codes are not contiguous: 14, 18, 34, 37 to 100 and 109 to 2999 have no row.
        /// </summary>
        private static String[,] errcode = {
                                           {"1",Application.Current.FindResource("strErr1").ToString()},
                                           {"2",Application.Current.FindResource("strErr2").ToString()}, 
                                           {"3",Application.Current.FindResource("strErr3").ToString()}, 
                                           {"4",Application.Current.FindResource("strErr4").ToString()}, 
                                           {"5",Application.Current.FindResource("strErr5").ToString()}, 
                                           {"6",Application.Current.FindResource("strErr6").ToString()}, 
                                           {"7",Application.Current.FindResource("strErr7").ToString()}, 
                                           {"8",Application.Current.FindResource("strErr8").ToString()}, 
                                           {"9",Application.Current.FindResource("strErr9").ToString()}, 
                                           {"10",Application.Current.FindResource("strErr10").ToString()}, 
                                           {"11",Application.Current.FindResource("strErr11").ToString()}, 
                                           {"12",Application.Current.FindResource("strErr12").ToString()}, 
                                           {"13",Application.Current.FindResource("strErr13").ToString()}, 
                                           {"15",Application.Current.FindResource("strErr15").ToString()}, 
                                           {"16",Application.Current.FindResource("strErr16").ToString()}, 
                                           {"17",Application.Current.FindResource("strErr17").ToString()}, 
                                           {"19",Application.Current.FindResource("strErr19").ToString()}, 
                                           {"20",Application.Current.FindResource("strErr20").ToString()}, 
                                           {"21",Application.Current.FindResource("strErr21").ToString()}, 
                                           {"22",Application.Current.FindResource("strErr22").ToString()}, 
                                           {"23",Application.Current.FindResource("strErr23").ToString()}, 
                                           {"24",Application.Current.FindResource("strErr24").ToString()}, 
                                           {"25",Application.Current.FindResource("strErr25").ToString()}, 
                                           {"26",Application.Current.FindResource("strErr26").ToString()}, 
                                           {"27",Application.Current.FindResource("strErr27").ToString()}, 
                                           {"28",Application.Current.FindResource("strErr28").ToString()}, 
                                           {"29",Application.Current.FindResource("strErr29").ToString()}, 
                                           {"30",Application.Current.FindResource("strErr30").ToString()}, 
                                           {"31",Application.Current.FindResource("strErr31").ToString()}, 
                                           {"32",Application.Current.FindResource("strErr32").ToString()}, 
                                           {"33",Application.Current.FindResource("strErr33").ToString()}, 
                                           {"35",Application.Current.FindResource("strErr35").ToString()}, 
                                           {"36",Application.Current.FindResource("strErr36").ToString()}, 
                                           {"101",Application.Current.FindResource("strErr101").ToString()}, 
                                           {"102",Application.Current.FindResource("strErr102").ToString()}, 
                                           {"103",Application.Current.FindResource("strErr103").ToString()}, 
                                           {"104",Application.Current.FindResource("strErr104").ToString()}, 
                                           {"105",Application.Current.FindResource("strErr105").ToString()}, 
                                           {"106",Application.Current.FindResource("strErr106").ToString()}, 
                                           {"107",Application.Current.FindResource("strErr107").ToString()}, 
                                           {"108",Application.Current.FindResource("strErr108").ToString()}, 
                                           {"3000",Application.Current.FindResource("strErr3000").ToString()}, 
                                           {"3001",Application.Current.FindResource("strErr3001").ToString()}, 
                                           {"3002",Application.Current.FindResource("strErr3002").ToString()},  
                                           {null,null}
                                       };

        /// <summary>
        /// Key is compared with string equality, so "07" or " 7" does not match "7"; integer codes
        /// must first be turned into their plain decimal text.
        /// </summary>
        public static string GetStringByKey(string Key)
        {
            int i = 0;
            // The loop stops at the first matching row or at the final {null,null} row, which must
            // stay last; without it an unknown key would index past the end and throw.
            for (; errcode[i, 0] != null; i++)
            {
                // A null Key never equals a stored code, so it ends at the sentinel and yields "".
                if (errcode[i, 0].Equals(Key))
                    break;
            }
            // Reaching the sentinel means no match: "15" stops at row 13 and returns its message,
            // while "14" scans to the sentinel and returns an empty string.
            if (errcode[i, 0] == null)
                return "";
            return errcode[i, 1];
        }
    }
}
