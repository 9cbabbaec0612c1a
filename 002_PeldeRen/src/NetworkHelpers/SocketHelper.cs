/*
 * Builds a multi-line text request from resource strings and the given values, opens a TCP
 * connection to a literal IP address, and reads a reply by polling the socket. ReadHttpResponse
 * finds the content length in the reply's header so it can stop once the whole body has arrived.
 * If that length never appears, it takes whatever arrived in a fixed time window.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;
using PeldeRen.Client.AppWindow.Dlna;
namespace NetworkHelpers
{
    internal static class SocketHelper
    {
        public static string BuildDiagnosticMessage(string method, string path, int contentLength, string headerValue, string host, int port)
        {
            // Each line is joined from a resource string plus the caller's values; the text behind
            // the resource ids comes from the resource table.
            string myMessage = method.ToUpper() + GetStringResource(60348) + path + GetStringResource(60356) + Environment.NewLine;
            myMessage += GetStringResource(60378) + Environment.NewLine;
            myMessage += GetStringResource(60428) + Environment.NewLine;
            myMessage += GetStringResource(60466) + Environment.NewLine;
            myMessage += GetStringResource(60502) + host + GetStringResource(3586) + port.ToString() + Environment.NewLine;
            myMessage += GetStringResource(60518) + Environment.NewLine;
            myMessage += GetStringResource(60662) + Environment.MachineName + Environment.NewLine;
            // The two body-related lines are added only for a positive length; zero or negative
            // omits them.
            if (contentLength > 0)
            {
                myMessage += GetStringResource(60712) + contentLength.ToString() + Environment.NewLine;
                myMessage += GetStringResource(60748) + Environment.NewLine;
            }
            // An empty headerValue omits this line entirely.
            if (headerValue.Length > 0)
                myMessage += GetStringResource(60830) + headerValue + GetStringResource(9474) + Environment.NewLine;
            return myMessage + Environment.NewLine;
        }

        public static Socket ConnectTcpSocket(string remoteHost, int remotePort)
        {
            // IPAddress.Parse accepts only a literal address, not a host name, and throws
            // FormatException otherwise.
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Parse(remoteHost), remotePort);
            Socket clientSocket = new Socket(remoteEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.ReceiveTimeout = 6000;
            clientSocket.Connect(remoteEndPoint);
            return clientSocket;
        }

        public static string ReadHttpResponse(Socket clientSocket, bool closeConnection, ref int dataLength)
        {
            dataLength = 0;
            int contentLength = 0;
            int headerEnd = 0;
            // Total waiting is bounded: 300 ms here plus eight 200 ms sleeps, about 1.9 seconds
            // beyond the time spent in Receive.
            System.Threading.Thread.Sleep(300);
            MemoryStream msResponse = new MemoryStream();
            byte[] response = new byte[8000];
            for (int attempt = 0; attempt < 8; attempt++)
            {
                if (clientSocket.Available > 0)
                {
                    int receiveLength = clientSocket.Receive(response);
                    string replyStr = Encoding.UTF8.GetString(response, 0, receiveLength).ToLower();
                    // The header is parsed once, from the first chunk holding both a blank line
                    // and the marker; headerEnd is a character index within that lowercased chunk.
                    if (contentLength == 0
                        && replyStr.IndexOf(Environment.NewLine + Environment.NewLine) > -1
                        && replyStr.IndexOf(GetStringResource(60860)) > -1)
                    {
                        headerEnd = replyStr.LastIndexOf(Environment.NewLine + Environment.NewLine);
                        int.TryParse(Extentions.ChopOffAfter(Extentions.ChopOffBefore(replyStr, GetStringResource(60860)), Environment.NewLine), out contentLength);
                    }
                    msResponse.Write(response, 0, receiveLength);
                    // For example, headerEnd 120 and contentLength 500 return once at least 620
                    // bytes are buffered.
                    if (contentLength > 0 && msResponse.Length >= headerEnd + contentLength)
                    {
                        if (closeConnection)
                            clientSocket.Close();
                        return Encoding.UTF8.GetString(msResponse.ToArray());
                    }
                }
                System.Threading.Thread.Sleep(200);
            }

            // Reached when the length was never found or the body did not complete within the
            // attempts; dataLength stays 0 if its parse fails.
            if (closeConnection)
                clientSocket.Close();
            string receiveData = Encoding.UTF8.GetString(msResponse.ToArray());
            int.TryParse(Extentions.ChopOffAfter(Extentions.ChopOffBefore(receiveData, GetStringResource(60894)).Trim(), GetStringResource(27776)), out dataLength);
            return receiveData;
        }

        private static string GetStringResource(int id)
        {
            return Resources2.StringResources.GetString(id);
        }
    }
}
