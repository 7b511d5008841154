/*
 * Turns the outcome of a request into a Result: a success flag plus, on failure, the error status
 * read from the JSON body. The body is expected to hold a responseStatus object with a code, a
 * message and per-field errors. When reading the body throws, a fixed "Unbekannt" status with one
 * matching field error is used instead, so that failure path still yields a status.
 */
using Newtonsoft.Json;

namespace WelriRex
{
    public class Result
    {
        public Result(bool success, string responseText)
        {
            Success = success;
            // Set to null first, so a successful result never carries a status.
            ResponseStatus = null;
            if (!success)
            {
                try
                {
                    // A body of {} parses but leaves the status null. A null body, an empty body
                    // or non-JSON text throws here and takes the catch branch.
                    ResponseStatus = JsonConvert.DeserializeObject<ErrorResponseEnvelope>(responseText).responseStatus;
                }
                catch
                {
                    ResponseStatus = CreateUnknownError();
                }
            }
        }

        private ResponseStatus CreateUnknownError()
        {
            return new ResponseStatus()
            {
                ErrorCode = "Unbekannt",
                Message = "Unbekannter Fehler",
                Errors = new[]
                {
                    new ResponseError()
                    {
                        ErrorCode = "Unbekannt",
                        Message = "Unbekannter Fehler",
                        FieldName = "Unbekannt"
                    }
                }
            };
        }

        public bool Success { get; private set; }
        public ResponseStatus ResponseStatus { get; private set; }
    }

    public class ErrorResponseEnvelope
    {
        public ResponseStatus responseStatus;
    }

    public class ResponseStatus
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public ResponseError[] Errors { get; set; }
    }

    /// <summary>
    /// One error of a status, naming the request field it concerns.
    /// </summary>
    public class ResponseError
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string FieldName { get; set; }
    }
}
