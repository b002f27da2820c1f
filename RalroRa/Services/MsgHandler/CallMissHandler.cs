/*
 * Builds the missed-call popup, whose title carries the missed count and whose body lists callers
 * from the '|'-separated missinfo text. Repeated names are merged into one line with a count, in
 * order of first appearance. Parsing also sets App.CallBackFlag to "1".
 */
using System.Windows;
using RalroRa.Model;
using RalroRa.Utils;

namespace RalroRa.Services.MsgHandler
{
    //补呼信息
    class CallMissHandler : UniquePopupMessageHandler
    {
        #region 弹窗显示
        protected override BaseMessage ParseMessage(Model.MessageEvent msg)
        {
            string missmsg = "";
            string remindinfo = XmlExtend.GetSingleNodeText(msg.EventData, "missinfo", "");
            // Without any separator the text is used as it stands, since the Replace then finds
            // nothing to change.
            if (remindinfo.IndexOf('|') == -1)
            {
                missmsg = remindinfo.Replace("|", "\n");
            }
            else
            {
                string[] remindstring = remindinfo.Split('|');
                // Parallel arrays: slot n holds a distinct name and how often it appeared. Only
                // the first 10 distinct names get a slot, and later new names are dropped.
                int[] remindint = new int[10];
                string[] remindname = new string[10];
                for (int i = 0; i < 10; i++) //初始化数据
                {
                    remindint[i] = 0;
                    remindname[i] = "";
                }

                for (int i = 0; i < remindstring.Length; i++)
                {
                    // Empty entries, as between the two separators of "a||b", name no one.
                    if (string.IsNullOrEmpty(remindstring[i]))
                        continue;
                    // Scans slots in order: a matching name bumps its count, otherwise the first
                    // empty slot takes the name. Slots fill from 0 without gaps, so reaching an
                    // empty slot means the name is new.
                    for (int n = 0; n < 10; n++)
                    {
                        if (remindname[n] == remindstring[i])
                        {
                            remindint[n]++;
                            break;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(remindname[n]))
                            {
                                remindname[n] = remindstring[i];
                                remindint[n]++;
                                break;
                            }
                        }
                    }
                }
                // Example: "a|b|a" gives counts a=2 and b=1, producing "a(2)\nb\n". Slots with a
                // zero count add nothing.
                for (int i = 0; i < 10; i++)
                {
                    if (remindint[i] == 1)
                    {
                        missmsg = missmsg + remindname[i] + "\n";
                    }
                    else if (remindint[i] > 1)
                    {
                        missmsg = missmsg + remindname[i] + "(" + remindint[i].ToString() + ")" + "\n";
                    }
                }
            }

            // strRemd20 is a format string filled with the missnum text.
            InfoMessage result = new InfoMessage(string.Format(Application.Current.FindResource("strRemd20").ToString(), XmlExtend.GetSingleNodeText(msg.EventData, "missnum", "")),
                                                 missmsg,
                                                 MessageBoxImage.Asterisk);
            App.CallBackFlag = "1";
            return result;
        }
        #endregion
    }
}
