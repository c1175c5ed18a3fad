/*
 * Result of a mobile API call, built only through its factories because the constructor is
 * private. IsSuccess is true exactly when ErrorCode is null, and Failure copies the code and
 * message from the exception's ErrorResponse.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class MobileApiResponse
    {
        public bool IsSuccess => !ErrorCode.HasValue;
        public int? ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }

        private MobileApiResponse() { }

        public static MobileApiResponse Success()
            => new MobileApiResponse();
        
        public static MobileApiResponse Failure(ApiException<ErrorResponse> apiException)
            => new MobileApiResponse { ErrorCode = apiException.Result.ErrorCode, ErrorMessage = apiException.Result.ErrorMessage };

        /// <summary>
        /// Uses -1 as ErrorCode so that a local error still reads as a failure.
        /// </summary>
        public static MobileApiResponse Exception(string errorMessage)
            => new MobileApiResponse { ErrorCode = -1, ErrorMessage = errorMessage };

    }
}
