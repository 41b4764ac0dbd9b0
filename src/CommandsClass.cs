/*
 * Builds the ASCII frames of the head's protocol. The enums give the head types and the numeric
 * codes of host commands and head responses. The GetCmd helpers turn a message's fields into its
 * space-separated data string, and MakeCmd wraps that data in a framed, checksummed byte array.
 */
using System;
using System.Text;

namespace DiagHead
{
    /// <summary>
    /// The numeric value is written as the two hex digits that follow '#' in every frame.
    /// </summary>
    public enum eHeadTypes
    {
        BASIC = 0,
        ECO = 1
    }

    public struct sHeadParams
    {
        public eHeadTypes HeadType;
        public char cColor;
        public int iSignalQuality;
        public int iVersion;
    }

    /// <summary>
    /// Codes count up from 1, so CMD_MT_CONNECT is 0x0006, CMD_MT_ADCREQUEST is 0x000A and
    /// CMD_MT_CONNECTEDHOST is 0x0010.
    /// </summary>
    public enum eCommands
    {
        CMD_MT_FREE = 0x0001,
        CMD_MT_KEEPALIVE,
        CMD_MT_TEST,
        CMD_MT_SETCOLOR,
        CMD_MT_SETIPNR,
        CMD_MT_CONNECT,
        CMD_MT_DISCONNECT,
        CMD_MT_SETTIME,
        CMD_MT_ACTIVATEMESTECHNIC,
        CMD_MT_ADCREQUEST,
        CMD_MT_ACTIVATERMP,
        CMD_MT_CLOSEMESTECHNIC,
        CMD_MT_GETVERSION,
        CMD_MT_STARTKEEPALIVE,
        CMD_MT_STOPKEEPALIVE,
        CMD_MT_CONNECTEDHOST
    }

    /// <summary>
    /// Response codes count up from 0x0101, so RESP_KEEPALIVE is 0x0104 and RESP_GETVERSION is
    /// 0x0107.
    /// </summary>
    public enum eRespCommands
    {
        RESP_SETCOLOR = 0x0101,
        RESP_SETIPNR,
        RESP_CONNECT,
        RESP_KEEPALIVE,
        RESP_ACTIVATEMESTECHNIC,
        RESP_ADCREQUEST,
        RESP_GETVERSION
    }

    public static class CommandsClass
    {
        // Frame: '#', head type (2 hex digits), whole length (4 hex digits), command code (4 hex digits),
        // data, then the sum of all bytes before it (4 hex digits) and '\r'; length = data + 16.
        public static byte[] MakeCmd(eHeadTypes HeadType, int iCode, string sName, string sData)
        {
            // The 16 covers the 11 header characters, the 4 checksum digits and the '\r', so the
            // length counts the whole frame. Example: BASIC, code 6 and data "HOSTDATA 7" (10
            // characters) give "#00001A0006HOSTDATA 7", because 10 + 16 = 26 = 0x1A.
            string sFrame = String.Format("#{0:X2}{1:X4}{2:X4}{3}", (int)HeadType, sData.Length + 16, iCode, sData);
            int iSum = 0;
            // Adds the character codes of everything before the checksum. In the example above
            // they sum to 1226, which is written as "04CA".
            foreach (char c in sFrame)
                iSum += c;
            // The mask keeps the low 16 bits, so a long frame's sum still fits four hex digits.
            return Encoding.ASCII.GetBytes(sFrame + (iSum & 0xFFFF).ToString("X4") + "\r");
        }

        /// <summary>
        /// Joins the values with single spaces using each value's text form, so a char field
        /// appears as the character itself. A field that contains spaces runs into its neighbours.
        /// </summary>
        private static string Fields(params object[] fields)
        {
            return String.Join(" ", fields);
        }

        public static string GetCmdMTFree(string sName, string sIP, char cColor, string sModel, int iSignalQuality,
            string sMask, string sGateway, string sHost, int iHostPort, string sState)
        {
            return Fields(sName, sIP, cColor, sModel, iSignalQuality, sMask, sGateway, sHost, iHostPort, sState);
        }

        public static string GetCmdMTKeepAlive(string sName, string sIP, string sModel, int iSignalQuality, string sState)
        {
            return Fields(sName, sIP, sModel, iSignalQuality, sState);
        }

        public static string GetCmdRespColorChange(string sIP, char cColor)
        {
            return Fields(sIP, cColor);
        }

        public static string GetCmdRespSetIPNr(string sNewIP, string sNewMask, string sName, string sNewName, char cColor)
        {
            return Fields(sNewIP, sNewMask, sName, sNewName, cColor);
        }

        public static string GetCmdRespConnect(string sIP, string sConnectData)
        {
            return Fields(sIP, sConnectData);
        }

        public static string GetCmdRespActivateMT(int iResult)
        {
            return Fields(iResult);
        }

        public static string GetCmdRespVersion(int iVersion)
        {
            return Fields(iVersion);
        }
    }
}
