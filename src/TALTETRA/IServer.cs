using System;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace TALTETRA
{
    /// <summary>
    /// Format the server is asked to answer in.
    /// </summary>
    public enum ServerFormat {JSON, XML}
    public enum ServerType {SERVER_TYPE_MOBILE, SERVER_TYPE_SOCIAL}
    /// <summary>
    /// PRODUCTION and TEST select which server environment requests go to.
    /// </summary>
    public enum ServerMode {PRODUCTION, TEST}

    /// <summary>
    /// Contract for the game's backend. Mode, format, server type and timeout are set before
    /// sending requests.
    /// </summary>
    public interface IServer
    {
        /*
         * Returns server request mode.
         * 
         * Possible values are: PRODUCTION and TEST
         */
        ServerMode GetMode();

        /*
         * Sets server request mode.
         * 
         * Possible values are: PRODUCTION and TEST
         */
        void SetMode(ServerMode mode);

        /*
         * Returns server response format.
         * 
         * Possible values are: JSON and XML
         */
        ServerFormat GetFormat();

        /*
         * Sets server response format.
         * 
         * Possible values are: JSON and XML
         */
        void SetFormat(ServerFormat format);

        /*
         * Returns server type to use.
         * 
         * Possible values are: SERVER_TYPE_MOBILE and SERVER_TYPE_SOCIAL
         */
        ServerType GetServerType();

        /*
         * Sets server type to use.
         * 
         * Possible values are: SERVER_TYPE_MOBILE and SERVER_TYPE_SOCIAL
         */
        void SetServerType(ServerType type);

        /*
         * Returns timeout (in seconds) before assumig there was no response from server.
         */
        int GetResponseTimeout();

        /*
         * Sets timeout (in seconds) before assumig there was no response from server.
         */
        void SetResponseTimeout(int responseTimeout);

        /*
         * Sends request with certain parameters and returns response. 
         * Sending request synchronously may be a bad idea in main thread.
         */
        string SendRequest(string parameters);

        /*
         * Sends request with certain parameters asynchronously. 
         * Runs collback function when response is received or error occurs
         */
        void SendRequest(string parameters, Action<Request.ResponseStatus, string> callback);
    }
}
