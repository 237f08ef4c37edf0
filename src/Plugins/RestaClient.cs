/*
 * Wraps a RestSharp client bound to a base URL read from application settings, with one method per
 * server endpoint. Each method builds a request for a relative path, adds the session token and
 * the call's own values as parameters, and sends it. All but one pass the deserialized response to
 * the caller's callback instead of returning it. GetPendingOrdersSync instead blocks and returns
 * the raw response text.
 */
using Magnet.Api.Admin.DTO;
using RestSharp;
using RestSharp.Serializers;
using System;

namespace plugins
{
    public class restaclient
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the constructor builds the Uri from it.
        /// </summary>
        private string REST_API_BASE_URL = Plugins.Properties.Settings.Default.resta_api;

        private IRestClient _restClient;

        public restaclient()
        {
            this._restClient = new RestClient();
            // new Uri throws if the setting is not a valid absolute URI, so a bad setting makes
            // the constructor fail.
            _restClient.BaseUrl = new Uri(REST_API_BASE_URL);
        }

        public void Login(string email, string password, ApiClient apiClient, int apiClientVersion, Action<IRestResponse<LoginResponse>> callback)
        {
            RestRequest request = new RestRequest("Account/Login", Method.POST);
            request.AddParameter("email", email);
            request.AddParameter("password", password);
            // The enum is sent as its numeric value after a cast to byte, not as its name.
            request.AddParameter("apiClient", (byte)apiClient);
            request.AddParameter("apiClientVersion", apiClientVersion);
            // ExecuteAsync returns at once; the result, including transport failures, arrives only
            // through the callback.
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetPendingOrders(string sessionToken, Action<IRestResponse<OrderListResponse>> callback)
        {
            RestRequest request = new RestRequest("Order/Pending", Method.GET);
            // For GET requests RestSharp puts added parameters in the query string; for POST
            // requests it sends them as form fields.
            request.AddParameter("sessionToken", sessionToken);
            _restClient.ExecuteAsync(request, callback);
        }

        public string GetPendingOrdersSync(string sessionToken)
        {
            RestRequest request = new RestRequest("Order/Pending", Method.GET);
            request.AddParameter("sessionToken", sessionToken);
            // Blocks the calling thread and returns only Content, without checking the status code
            // or error fields.
            return _restClient.Execute(request).Content;
        }

        public void GetProcessedOrders(string sessionToken, int count, Action<IRestResponse<OrderListResponse>> callback)
        {
            RestRequest request = new RestRequest("Order/Processed", Method.GET);
            request.AddParameter("sessionToken", sessionToken);
            // count is sent as given, with no range check here.
            request.AddParameter("count", count);
            _restClient.ExecuteAsync(request, callback);
        }

        public void AcceptOrder(string sessionToken, int orderID, int? eta, Action<IRestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Order/Accept", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            request.AddParameter("orderID", orderID);

            // When eta is null the field is left out entirely rather than sent empty.
            if (eta.HasValue)
                request.AddParameter("eta", eta.Value);
            _restClient.ExecuteAsync(request, callback);
        }

        public void RejectOrder(string sessionToken, int orderID, string reason, Action<IRestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Order/Reject", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            request.AddParameter("orderID", orderID);
            request.AddParameter("reason", reason);
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetPendingReservations(string sessionToken, Action<IRestResponse<ReservationListResponse>> callback)
        {
            RestRequest request = new RestRequest("Reservation/Pending", Method.GET);
            request.AddParameter("sessionToken", sessionToken);
            _restClient.ExecuteAsync(request, callback);
        }

        public void GetProcessedReservations(string sessionToken, int count, Action<IRestResponse<ReservationListResponse>> callback)
        {
            RestRequest request = new RestRequest("Reservation/Processed", Method.GET);
            request.AddParameter("sessionToken", sessionToken);
            request.AddParameter("count", count);
            _restClient.ExecuteAsync(request, callback);
        }

        public void AcceptReservation(string sessionToken, int reservationID, Action<IRestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Reservation/Accept", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            request.AddParameter("reservationID", reservationID);
            _restClient.ExecuteAsync(request, callback);
        }

        public void RejectReservation(string sessionToken, int reservationID, Action<IRestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Reservation/Reject", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            request.AddParameter("reservationID", reservationID);
            _restClient.ExecuteAsync(request, callback);
        }

        public void ChangeRestaurantStatus(string sessionToken, bool isOpen, Action<IRestResponse<Magnet.Api.Admin.DTO.ChangeRestaurantStatusResponse>> callback)
        {
            RestRequest request = new RestRequest("Restaurant/ChangeStatus", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            // The bool is sent as its text form.
            request.AddParameter("isOpen", isOpen);
            _restClient.ExecuteAsync(request, callback);
        }

        public void MenuExport(string sessionToken, Action<IRestResponse<BaseResponse<MenuDTO>>> callback)
        {
            RestRequest request = new RestRequest("Menu/Export", Method.GET);
            request.AddParameter("sessionToken", sessionToken);
            _restClient.ExecuteAsync(request, callback);
        }

        public void MenuImport(string sessionToken, MenuDTO menu, MenuImportDeleteType deleteType, Action<IRestResponse<BaseResponse>> callback)
        {
            RestRequest request = new RestRequest("Menu/Import", Method.POST);
            request.AddParameter("sessionToken", sessionToken);
            // The menu is serialized to a JSON string and sent as a single form field, not as the
            // request body.
            request.AddParameter("menu", new RestSharp.Serialization.Json.JsonSerializer().Serialize(menu));
            // The delete type is sent as its integer value.
            request.AddParameter("deleteType", (int)deleteType);
            _restClient.ExecuteAsync(request, callback);
        }

    }
}
