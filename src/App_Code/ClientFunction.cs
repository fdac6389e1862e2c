/*
 * Builds "machine name|MAC" from the first '|' segment of the ServerFunction MAC value, or returns
 * empty when that segment is empty.
 */
using System;
using Galsalor;

namespace regsiter
{
    public class ClientFunction
    {
        /// <summary>
        /// 取得本机名称与网卡MAC地址，格式：机器名|MAC（MAC与ServerFunction.GetMAC相同，RegInfo据此查询授权）
        /// </summary>
        public string GetMAC()
        {
            string mac = new ServerFunction().GetMAC().Split('|')[0];
            return mac == "" ? "" : Environment.MachineName + "|" + mac;
        }
    }
}
