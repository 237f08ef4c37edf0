/*
 * Runs restaclient against a YerelSunucu on the local machine. Each test points the service
 * address setting at that server, starts an asynchronous call and blocks until the callback
 * delivers the reply. It then checks the parsed reply and what the request carried: the method,
 * the path, and the query or form fields. The address is read from the shared Settings.Default
 * when the client is constructed, so each client must be made after its server starts and before
 * another server's address is written there.
 */
namespace Plugins.Tests
{
    using System;
    using System.Threading.Tasks;
    using Magnet.Api.Admin.DTO;
    using Magnet.Api.Common;
    using Newtonsoft.Json.Linq;
    using plugins;
    using RestSharp;
    using Xunit;

    public class RestaClientTests
    {
        /// <summary>
        /// Writes this server's address into the shared setting first, because a client built
        /// earlier keeps whatever address was set when it was made.
        /// </summary>
        private static restaclient Istemci(YerelSunucu sunucu)
        {
            // The service's address is read from the setting when the client is made.
            Plugins.Properties.Settings.Default.resta_api = sunucu.Adres;
            return new restaclient();
        }

        /// <summary>
        /// Turns a callback API into a return value. cagri gets a callback that completes a
        /// TaskCompletionSource, and the test thread waits on its task. If no callback arrives
        /// within 20 seconds the assertion fails instead of hanging the run.
        /// </summary>
        private static T Bekle<T>(Action<Action<T>> cagri)
        {
            TaskCompletionSource<T> sonuc = new TaskCompletionSource<T>();
            cagri(cevap => sonuc.SetResult(cevap));
            Assert.True(sonuc.Task.Wait(TimeSpan.FromSeconds(20)), "no reply reached the callback");
            return sonuc.Task.Result;
        }

        [Fact]
        public void Login_hands_the_session_token_to_the_callback()
        {
            // Code 0 with a token is the success path, and the form fields show what Login posts.
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0,\"SessionToken\":\"oturum-42\"}"))
            {
                restaclient istemci = Istemci(sunucu);

                IRestResponse<LoginResponse> cevap = Bekle<IRestResponse<LoginResponse>>(cb => istemci.Login("kasa@ornek.test", "gizli", ApiClient.Windows, 1, cb));

                Assert.Equal(ResponseStatus.Completed, cevap.ResponseStatus);
                Assert.Equal(ErrorCodes.NoError, cevap.Data.ErrorCode);
                Assert.Equal("oturum-42", cevap.Data.SessionToken);
                Assert.Equal("POST", sunucu.Yontem);
                Assert.Equal("/Account/Login", sunucu.Yol);
                Assert.Equal("kasa@ornek.test", sunucu.Form["email"]);
                Assert.Equal("gizli", sunucu.Form["password"]);
                // ApiClient.Windows is 1, so apiClient must arrive as the text "1", the byte's
                // number rather than the enum name.
                Assert.Equal(((byte)ApiClient.Windows).ToString(), sunucu.Form["apiClient"]);
                Assert.Equal("1", sunucu.Form["apiClientVersion"]);
            }

            // A code the service sends that ErrorCodes does not name must not read as NoError.
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":7}"))
            {
                // Code 7 is not a named ErrorCodes member. BaseResponse keeps the raw 7 in
                // ErrorCodeValue, so ErrorCode casts to (ErrorCodes)7 and not to NoError. The body
                // has no SessionToken, so that property stays null.
                IRestResponse<LoginResponse> cevap = Bekle<IRestResponse<LoginResponse>>(cb => Istemci(sunucu).Login("kasa@ornek.test", "yanlis", ApiClient.Windows, 1, cb));

                Assert.Equal(ResponseStatus.Completed, cevap.ResponseStatus);
                Assert.NotEqual(ErrorCodes.NoError, cevap.Data.ErrorCode);
                Assert.Null(cevap.Data.SessionToken);
            }
        }

        [Fact]
        public void GetPendingOrdersSync_sends_the_token_in_the_query_and_returns_the_body()
        {
            // GetPendingOrdersSync returns the body as raw text rather than as a parsed object, so
            // the test compares it with govde character for character.
            string govde = "{\"ErrorCode\":0,\"Orders\":[{\"ID\":7}]}";
            using (YerelSunucu sunucu = new YerelSunucu(govde))
            {
                string cevap = Istemci(sunucu).GetPendingOrdersSync("oturum-42");

                Assert.Equal(govde, cevap);
                Assert.Equal("GET", sunucu.Yontem);
                Assert.Equal("/Order/Pending", sunucu.Yol);
                // For this GET the token travels in the URL query, while the POST calls below put
                // it in the form body.
                Assert.Equal("oturum-42", sunucu.Sorgu["sessionToken"]);
            }
        }

        [Fact]
        public void AcceptOrder_sends_eta_only_when_one_is_given()
        {
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0}"))
            {
                restaclient istemci = Istemci(sunucu);

                // The arguments are the token, order 15 and an eta of 10.
                IRestResponse<BaseResponse> cevap = Bekle<IRestResponse<BaseResponse>>(cb => istemci.AcceptOrder("oturum-42", 15, 10, cb));
                Assert.Equal(ResponseStatus.Completed, cevap.ResponseStatus);
                Assert.Equal("/Order/Accept", sunucu.Yol);
                Assert.Equal("oturum-42", sunucu.Form["sessionToken"]);
                Assert.Equal("15", sunucu.Form["orderID"]);
                Assert.Equal("10", sunucu.Form["eta"]);

                // This second call goes to the same server. Form keeps only the latest request, so
                // a null eta must read as a missing field rather than the earlier 10.
                Bekle<IRestResponse<BaseResponse>>(cb => istemci.AcceptOrder("oturum-42", 16, null, cb));
                Assert.Equal("16", sunucu.Form["orderID"]);
                Assert.Null(sunucu.Form["eta"]);
            }
        }

        [Fact]
        public void RejectOrder_sends_the_order_id_and_the_reason()
        {
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0}"))
            {
                restaclient istemci = Istemci(sunucu);

                IRestResponse<BaseResponse> cevap = Bekle<IRestResponse<BaseResponse>>(cb => istemci.RejectOrder("oturum-42", 15, "Rejected", cb));

                Assert.Equal(ErrorCodes.NoError, cevap.Data.ErrorCode);
                Assert.Equal("POST", sunucu.Yontem);
                Assert.Equal("/Order/Reject", sunucu.Yol);
                Assert.Equal("15", sunucu.Form["orderID"]);
                // The reason text is passed through unchanged as a form field.
                Assert.Equal("Rejected", sunucu.Form["reason"]);
            }
        }

        [Fact]
        public void GetPendingReservations_asks_with_the_token()
        {
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0}"))
            {
                restaclient istemci = Istemci(sunucu);

                IRestResponse<ReservationListResponse> cevap = Bekle<IRestResponse<ReservationListResponse>>(cb => istemci.GetPendingReservations("oturum-42", cb));

                Assert.Equal(ResponseStatus.Completed, cevap.ResponseStatus);
                // The body holds only ErrorCode, yet a completed reply must still give a Data
                // object and not null.
                Assert.NotNull(cevap.Data);
                Assert.Equal("GET", sunucu.Yontem);
                Assert.Equal("/Reservation/Pending", sunucu.Yol);
                Assert.Equal("oturum-42", sunucu.Sorgu["sessionToken"]);
            }
        }

        [Fact]
        public void ChangeRestaurantStatus_sends_isOpen()
        {
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0}"))
            {
                restaclient istemci = Istemci(sunucu);

                Bekle<IRestResponse<ChangeRestaurantStatusResponse>>(cb => istemci.ChangeRestaurantStatus("oturum-42", false, cb));

                Assert.Equal("/Restaurant/ChangeStatus", sunucu.Yol);
                // Compared ignoring case so that either False or false counts, as long as the bool
                // goes out as text and not as a number.
                Assert.Equal("false", sunucu.Form["isOpen"], StringComparer.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void MenuExport_fills_the_menu_with_categories_products_and_sizes()
        {
            // The menu arrives nested under Data. ExternalID is the JSON string "901", and the
            // prices 12.5 and 15.75 must become exact decimals.
            string menu = "{\"ErrorCode\":0,\"Data\":{"
                        + "\"Categories\":[{\"ID\":3,\"Name\":\"Pizzalar\"}],"
                        + "\"Products\":[{\"ID\":11,\"CategoryID\":3,\"Name\":\"Margarita\",\"Price\":12.5,"
                        + "\"Sizes\":[{\"ID\":21,\"ExternalID\":\"901\",\"Name\":\"Büyük\",\"Price\":15.75}]}],"
                        + "\"Options\":[{\"ID\":31,\"Name\":\"Ekstra\"}]}}";
            using (YerelSunucu sunucu = new YerelSunucu(menu))
            {
                restaclient istemci = Istemci(sunucu);

                IRestResponse<BaseResponse<MenuDTO>> cevap = Bekle<IRestResponse<BaseResponse<MenuDTO>>>(cb => istemci.MenuExport("oturum-42", cb));

                Assert.Equal("/Menu/Export", sunucu.Yol);
                Assert.Equal("oturum-42", sunucu.Sorgu["sessionToken"]);
                Assert.Equal(ErrorCodes.NoError, cevap.Data.ErrorCode);
                MenuDTO gelen = cevap.Data.Data;
                Assert.Equal(3, gelen.Categories[0].ID);
                Assert.Equal("Pizzalar", gelen.Categories[0].Name);
                MenuProductDTO urun = Assert.Single(gelen.Products);
                Assert.Equal(11, urun.ID);
                Assert.Equal(3, urun.CategoryID);
                Assert.Equal("Margarita", urun.Name);
                Assert.Equal(12.5m, urun.Price);
                MenuProductSizeDTO boy = Assert.Single(urun.Sizes);
                Assert.Equal(21, boy.ID);
                Assert.Equal("901", boy.ExternalID);
                Assert.Equal("Büyük", boy.Name);
                Assert.Equal(15.75m, boy.Price);
                // Options are kept as plain objects, so only the count of one is checked.
                Assert.Single(gelen.Options);
            }
        }

        [Fact]
        public void MenuImport_sends_the_menu_as_one_json_field_and_deleteType_as_its_number()
        {
            using (YerelSunucu sunucu = new YerelSunucu("{\"ErrorCode\":0}"))
            {
                restaclient istemci = Istemci(sunucu);
                // The menu has no Options and no Sizes, so the import has to handle those lists
                // being null.
                MenuDTO menu = new MenuDTO
                {
                    Categories = new System.Collections.Generic.List<MenuCategoryDTO> { new MenuCategoryDTO { ID = 3, Name = "Pizzalar" } },
                    Products = new System.Collections.Generic.List<MenuProductDTO> { new MenuProductDTO { ID = 11, CategoryID = 3, Name = "Margarita", Price = 12.5m } }
                };

                // 2 is not a named MenuImportDeleteType value, and it must still go out as the
                // number 2.
                Bekle<IRestResponse<BaseResponse>>(cb => istemci.MenuImport("oturum-42", menu, (MenuImportDeleteType)2, cb));

                Assert.Equal("POST", sunucu.Yontem);
                Assert.Equal("/Menu/Import", sunucu.Yol);
                Assert.Equal("2", sunucu.Form["deleteType"]);
                // The whole menu travels as one JSON string in the form field menu. It is parsed
                // back here to check the names and that 12.5 survives as a decimal.
                JObject gonderilen = JObject.Parse(sunucu.Form["menu"]);
                Assert.Equal("Pizzalar", (string)gonderilen["Categories"][0]["Name"]);
                Assert.Equal("Margarita", (string)gonderilen["Products"][0]["Name"]);
                Assert.Equal(12.5m, (decimal)gonderilen["Products"][0]["Price"]);
            }
        }
    }
}
