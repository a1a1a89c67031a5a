/*
 * Copies a finished UnityWebRequest's network-error flag, HTTP status code and body text into a
 * plain value struct.
 */
using UnityEngine.Networking;

namespace Common.Client
{
    public struct ServerResponse
    {
        public bool netSuccess;
        public long code;
        public string responseText;

        public ServerResponse(UnityWebRequest request)
        {
            netSuccess = !request.isNetworkError;
            code = request.responseCode;
            responseText = request.downloadHandler.text;
        }
    }
}
