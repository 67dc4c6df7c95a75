/*
 * Holds a server error code with an optional message. The two shorter constructors leave message
 * null, and the parameterless one sets NONE.
 */
namespace IVServerFormat
{
    [System.Serializable]
    public class SvError
    {
        public eErrorCode errorCode;
        public string message;

        public SvError()
        {
            errorCode = eErrorCode.NONE;
        }

        public SvError(eErrorCode code)
        {
            errorCode = code;
        }

        public SvError(eErrorCode code, string msg)
        {
            errorCode = code;
            message = msg;
        }
    }
}
