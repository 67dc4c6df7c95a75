/*
 * Sends requests to the game server as coroutines and reports either a decoded result or an
 * SvError through callbacks. RequestSvPost encodes the request object as the body, and
 * RequestSvGet sends none. Both run ProcessRequest, which sets the headers and resends only after
 * connection errors. It decodes a 200 reply into the given type with Decode and reads any other
 * status with DecodeError. DataSavingCount is raised for each saving request while it runs, and
 * Init zeroes it after stopping all running requests.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using IVServerFormat;

public class SvConnectManager : Singleton<SvConnectManager>
{
    public static string DeviceID;

    // requests counted as data saving, in flight
    public static int DataSavingCount { get; private set; } = 0;

    private const string HeaderContentType = "Content-Type";
    private const string ContentJson = "application/json";
    private const string HeaderUserId = "X-User-Id";
    private const string HeaderUserToken = "X-User-Token";
    private const string HeaderDeviceId = "X-Device-Id";

    private const int I_TimeOutDefault = 10;
    private const float F_RetryDelay = 1f;
    private const long L_HttpOk = 200;

    public void Init()
    {
        // Stopped coroutines never reach their decrement or their callbacks, so the count is
        // zeroed here by hand.
        StopAllCoroutines();
        DataSavingCount = 0;
    }

    // bcheck: check-net popup on fail, iretry: resends on a connection error,
    // bsaving: counted in DataSavingCount, bauth: user id and token sent, itimeout: seconds (-1 default)
    public void RequestSvPost(bool bcheck, int iretry, string url, Type type, Action<object, object> actionsucc, Action<SvError, object> actionfail,
                                object request, bool bsaving = true, bool bauth = true, int itimeout = -1)
    {
        byte[] body = AsteriskCode.EncodeJson(request);
        StartCoroutine(ProcessRequest(UnityWebRequest.kHttpVerbPOST, bcheck, iretry, url, type, body, request, actionsucc, actionfail, bsaving, bauth, itimeout));
    }

    public void RequestSvGet(bool bcheck, int iretry, string url, Type type, Action<object> actionsucc, Action<SvError> actionfail,
                                bool bsaving = false, bool bauth = true, int itimeout = -1)
    {
        // GET sends no body and defaults bsaving to false; the wrappers drop the request argument
        // that the shared coroutine passes back.
        StartCoroutine(ProcessRequest(UnityWebRequest.kHttpVerbGET, bcheck, iretry, url, type, null, null,
            (result, request) => actionsucc(result), (error, request) => actionfail(error), bsaving, bauth, itimeout));
    }

    IEnumerator ProcessRequest(string method, bool bcheck, int iretry, string url, Type type, byte[] body, object request,
                                Action<object, object> actionsucc, Action<SvError, object> actionfail, bool bsaving, bool bauth, int itimeout)
    {
        if (bsaving)
        {
            // Counted before the first yield, so the request stays counted through every try and
            // every retry wait.
            DataSavingCount++;
        }

        object result = null;
        SvError error = null;
        // iretry 2 allows up to three sends (itry 0, 1, 2); with iretry below zero nothing is sent
        // and actionsucc gets a null result.
        for (int itry = 0; itry <= iretry; itry++)
        {
            if (itry > 0)
            {
                yield return new WaitForSeconds(F_RetryDelay);
            }

            // A UnityWebRequest can be sent only once, so each try builds a new one.
            UnityWebRequest www = new UnityWebRequest(url, method);
            if (body != null)
            {
                www.uploadHandler = new UploadHandlerRaw(body);
            }
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader(HeaderContentType, ContentJson);
            www.SetRequestHeader(HeaderDeviceId, DeviceID ?? string.Empty);
            if (bauth)
            {
                www.SetRequestHeader(HeaderUserId, SingleMgr.UserID ?? string.Empty);
                www.SetRequestHeader(HeaderUserToken, SingleMgr.UserToken ?? string.Empty);
            }
            // A zero or negative timeout uses the default: itimeout -1 gives 10 seconds, and 30
            // gives 30.
            www.timeout = itimeout > 0 ? itimeout : I_TimeOutDefault;

            yield return www.SendWebRequest();

            // Only connection errors are retried. An HTTP error status still has a response, so it
            // goes on to DecodeError and ends the loop. After the last failed try, error holds
            // NETWORK_RESTART.
            if (www.result == UnityWebRequest.Result.ConnectionError)
            {
                error = new SvError(eErrorCode.NETWORK_RESTART, www.error);
                www.Dispose();
                continue;
            }

            // The status and body are read before Dispose frees the request and its buffer.
            long lcode = www.responseCode;
            string text = www.downloadHandler.text;
            www.Dispose();

            if (lcode == L_HttpOk)
            {
                error = Decode(text, type, out result);
            }
            else
            {
                error = DecodeError(text, lcode);
            }
            break;
        }

        if (bsaving)
        {
            // Lowered before the callbacks run, so they see a count without this request.
            DataSavingCount--;
        }

        if (error == null)
        {
            actionsucc(result, request);
        }
        else
        {
            Debug.LogWarning(FormatString.StringFormat("SvConnect {0} {1} : {2} {3}", method, url, error.errorCode.ToString(), error.message));
            if (bcheck)
            {
                OpenPopupError(error);
            }
            actionfail(error, request);
        }
    }

    SvError Decode(string text, Type type, out object result)
    {
        result = null;
        // Empty text, a parse exception and a null decode each give an error; returning null means
        // result holds a value.
        if (string.IsNullOrEmpty(text))
        {
            return new SvError(eErrorCode.NULL_OR_EMPTY);
        }
        try
        {
            result = AsteriskCode.DecodeJson(text, type);
        }
        catch (Exception e)
        {
            return new SvError(eErrorCode.PARSE_ERROR, e.Message);
        }
        if (result == null)
        {
            return new SvError(eErrorCode.NULL_OR_EMPTY);
        }
        return null;
    }

    // error answer: http status other than 200, body {"errorCode":N,"message":"..."}
    SvError DecodeError(string text, long lcode)
    {
        SvError error = null;
        if (!string.IsNullOrEmpty(text))
        {
            try
            {
                error = AsteriskCode.DecodeJson<SvError>(text);
            }
            catch (Exception)
            {
                error = null;
            }
        }
        if (error == null || error.errorCode == eErrorCode.NONE)
        {
            // An unreadable body, or one with errorCode NONE, becomes UNKNOWN with the status,
            // such as "http 500" for an empty 500 reply.
            return new SvError(eErrorCode.UNKNOWN, FormatString.StringFormat("http {0}", lcode));
        }
        return error;
    }

    void OpenPopupError(SvError error)
    {
        // Connection failures get the check-net text; other errors show their numeric code in the
        // exc_svcode text.
        if (error.errorCode == eErrorCode.NETWORK_RESTART)
        {
            SingleMgr.OpenPopupCheckNet(LocalizationText.GetText("exc_checknet"));
        }
        else
        {
            SingleMgr.OpenPopupCheckNet(FormatString.StringFormat(LocalizationText.GetText("exc_svcode"), ((int)error.errorCode).ToString()));
        }
    }
}
