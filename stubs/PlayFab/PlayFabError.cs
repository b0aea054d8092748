// Stand-in for the PlayFab game server and sign-in service (PlayFab SDK): settings, error codes and the error a call answers with.
using System.Collections.Generic;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        Success, Unknown, InvalidParams, NotAuthorized, ServiceUnavailable, AccountNotFound,
        InvalidEmailAddress, InvalidPassword, InvalidEmailOrPassword, InvalidUsername, UsernameNotAvailable, DuplicateUsername,
        ItemNotFound, InsufficientFunds, WrongVirtualCurrency, WrongPrice, NoRemainingUses, InvalidReceipt
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public object CustomData;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + Error + " (" + HttpCode + " " + HttpStatus + "): " + ErrorMessage;
        }
    }
}
