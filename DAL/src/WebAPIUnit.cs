/*
 * Helpers for sending attachment data to a web API. getJsonStr serializes DeclarationAttach lists
 * to JSON, ADD_webapi POSTs such a string to a URL and returns the response text, getType and
 * getTypeCode map attachment type codes, and FileToStream reads a file into bytes. ADD_webapi and
 * FileToStream catch every exception and return null instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Net;
using System.IO;

namespace DAL
{
   public class WebAPIUnit
    {
       /// <summary>
       /// Read once from the appSettings key "webApi" when the class is first used, and null if the
       /// key is absent; ADD_webapi takes its address as an argument instead of reading this.
       /// </summary>
       public static string urlOne = System.Configuration.ConfigurationManager.AppSettings["webApi"];

        /// <summary>
       /// 转json
        /// </summary>
        /// <param name="head"></param>
        /// <returns></returns>
       public static string getJsonStr(List<DeclarationAttach> head)
       {
           if (head == null)
           {
               return null;
           }

           return JsonConvert.SerializeObject(head); ;
       }


           //-----------------------------------  下面是webapi 连接

             /// <summary>
             /// 添加收换单
             /// </summary>
             /// <param name="url"></param>
             /// <param name="postData"></param>
             /// <returns></returns>
       public static string ADD_webapi(string url, string postData)
       {

           try
           {
               if (string.IsNullOrEmpty(postData))
               {
                   return "发送收据为空，终止请求";
               }
               // A malformed or null url makes Create throw, and the catch below turns that into
               // null.
               WebRequest webRequest = WebRequest.Create(url);
               webRequest.Method = "post";
               byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);
               webRequest.ContentType = "application/json";
               // ContentLength is the UTF-8 byte count, not the character count: "é" is one
               // character but two bytes.
               webRequest.ContentLength = bytes.Length;
               // Every stream and the response are closed on all paths; an open one holds its
               // connection, and later requests to the same address wait for a free one.
               using (Stream reqstream = webRequest.GetRequestStream())
               {
                   reqstream.Write(bytes, 0, bytes.Length);
               }
               using (WebResponse webResponse = webRequest.GetResponse())
               using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
               {
                   // The cast assumes an HTTP or HTTPS response; a response of another type would
                   // throw InvalidCastException, which also ends in null.
                   Console.WriteLine(((HttpWebResponse)webResponse).StatusDescription);
                   string responseText = sr.ReadToEnd();
                   return responseText;
               }
           }
           catch (Exception ex)
           {
               // Any failure gives null, including a non-success HTTP status, which GetResponse
               // raises as a WebException; the error response it carries is closed as well.
               WebException webEx = ex as WebException;
               if (webEx != null && webEx.Response != null)
               {
                   webEx.Response.Close();
               }
               return null;
           }
       }


       /// <summary>
       /// Both the eight-digit form and the short form of a code give the same name, e.g. "3" and
       /// "00000003" both give "T提运单"; any other code, null included, gives an empty string.
       /// </summary>
       public static string getType(string typeCode)
       {
           string typeName = "";
           switch (typeCode)
           {
               case "00000001":
               case "1":
                   typeName = "F发票";
                   break;
               case "00000002":
               case "2":
                   typeName = "Z装箱单";
                   break;
               case "00000003":
               case "3":
                   typeName = "T提运单";
                   break;
               case "00000004":
               case "4":
                   typeName = "H合同";
                   break;
               case "00000005":
               case "5":
                   typeName = "q其它1";
                   break;
               case "00000006":
               case "6":
                   typeName = "q其它2";
                   break;
               case "00000007":
               case "7":
                   typeName = "q其它3";
                   break;
               case "00000008":
               case "8":
                   typeName = "D代理报关委托协议（纸质）";
                   break;
               case "00000009":
               case "9":
                   typeName = "Y原产地证据文件";
                   break;
           }
           return typeName;
       }


       /// <summary>
       /// Normalizes a code to its eight-digit form, e.g. "7" becomes "00000007". Unlike getType,
       /// an unknown or null code falls back to "00000001" instead of an empty string, so "10"
       /// yields "00000001".
       /// </summary>
       public static string getTypeCode(string typeCode)
       {
           string typeName = "";
           switch (typeCode)
           {
               case "00000001":
               case "1":
                   typeName = "00000001";
                   break;
               case "00000002":
               case "2":
                   typeName = "00000002";
                   break;
               case "00000003":
               case "3":
                   typeName = "00000003";
                   break;
               case "00000004":
               case "4":
                   typeName = "00000004";
                   break;
               case "00000005":
               case "5":
                   typeName = "00000005";
                   break;
               case "00000006":
               case "6":
                   typeName = "00000006";
                   break;
               case "00000007":
               case "7":
                   typeName = "00000007";
                   break;
               case "00000008":
               case "8":
                   typeName = "00000008";
                   break;
               case "00000009":
               case "9":
                   typeName = "00000009";
                   break;
               default :
                   typeName = "00000001";
                   break;
           }
           return typeName;
       }

       /// <summary>
       /// 文件流
       /// </summary>
       /// <param name="fileName"></param>
       /// <returns></returns>
       public static byte[] FileToStream(string fileName)
       {
           try
           {
               // 打开文件
               FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
               // 读取文件的 byte[] 文件流格式
               byte[] bytes = new byte[fileStream.Length];
               fileStream.Read(bytes, 0, bytes.Length);
               fileStream.Close();
               return bytes;
           }
           catch
           {
               return null;
           }
       }

    }
}
