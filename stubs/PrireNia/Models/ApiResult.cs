// Stand-in for the PrireNia cloud fax client SDK: the result every service call returns.
namespace WF.SDK.Models
{
    /// <summary>
    /// Failures come back as Success false with ErrorString, not as exceptions.
    /// </summary>
    public class ApiResult<T>
    {
        public bool Success { get; set; }
        public string ErrorString { get; set; }
        public T Result { get; set; }

        public ApiResult(bool success, string errorString, T result)
        {
            Success = success;
            ErrorString = errorString;
            Result = result;
        }
    }
}
