/*
 * Wraps each server call in a static method that builds a payload, wraps it in Request<T>, names
 * the server function, calls fillDataBody and hands the request to WSHandler.SendMessageAsync.
 * SendMessageAsync posts the request as JSON, parses and decrypts the Response, and returns null
 * when anything in its send block throws, so every caller here must treat null as failure.
 * Session.Storage is a static dictionary shared across the app: the account-list methods read
 * CustomerCode from it, and UpdateHesabListAsync writes HesabList back into it. A response whose
 * system error mentions LOGIN_ also switches the main page to the login screen before it is
 * returned.
 */
using LormeTor.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeTor.App_Code
{
    /// <summary>
    /// Holds only static request methods and keeps no state of its own; the one thing kept between
    /// calls is what UpdateHesabListAsync writes into Session.Storage.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Fetches the customer's accounts and stores them under HesabList, replacing any earlier
        /// value even when the fetch fails and the list is null.
        /// </summary>
        public static async Task<List<Hesab>> UpdateHesabListAsync()
        {
            HesabListRequest req = new HesabListRequest();
            Request<HesabListRequest> s = new Request<HesabListRequest>(req);
            // Session.Storage must already hold CustomerCode. A missing key throws
            // KeyNotFoundException out of this method, while a stored null converts to 0 and is
            // sent as customer 0.
            req.CustomerCode = Convert.ToInt64(Session.Storage["CustomerCode"]);
            s.Function = "HesabListRequest";
            // Every method here follows the same order: fill the payload, set Function, call
            // fillDataBody, then send.
            s.fillDataBody();
            // SendMessageAsync returns null on any network or parse failure; the list is then null.
            var r = await WSHandler.SendMessageAsync(s);
            List<Hesab> l = r?.GetBodyClass<List<Hesab>>(typeof(List<Hesab>));
            Session.Storage["HesabList"] = l;
            return l;
        }

        /// <summary>
        /// Reuses the HesabListRequest payload with only CustomerCode set, under a different
        /// function name; the result is not cached, and null means the call failed.
        /// </summary>
        public async static Task<List<TransHistory>> GetTransHistory()
        {
            HesabListRequest req = new HesabListRequest();
            Request<HesabListRequest> s = new Request<HesabListRequest>(req);
            req.CustomerCode = Convert.ToInt64(Session.Storage["CustomerCode"]);
            s.Function = "GetTransHistory";
            s.fillDataBody();
            var r = await WSHandler.SendMessageAsync(s);
            List<TransHistory> l = r?.GetBodyClass<List<TransHistory>>(typeof(List<TransHistory>));
            return l;
        }

        /// <summary>
        /// The try/catch also turns exceptions raised before SendMessageAsync reaches its own try
        /// block, such as from ReadyForSend or a missing dependency, into null, so callers see a
        /// single failure value.
        /// </summary>
        public async static Task<Response> GetCardName(string card,long price,long hesabid,int hesabtype)
        {
            Request<CardNameRequest> s = new Request<CardNameRequest>(new CardNameRequest() { CardNumber = card,Price=price,HesabSource=hesabid,HesabType=hesabtype });
            s.Function = "GetCardName";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }


        }

        /// <summary>
        /// Same pattern as GetCardName but with a destination account id; the raw Response is
        /// returned, so the caller reads its Error flag and body.
        /// </summary>
        public async static Task<Response> GetHesabName(long hesabID, long price)
        {
            Request<HesabNameRequest> s = new Request<HesabNameRequest>(new HesabNameRequest() { HesabIDDest = hesabID ,Price=price});
            s.Function = "GetHesabName";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }


        }

        public async static Task<Response> GetVamName(long vamid,long pr)
        {
            Request<VamNameRequest> s = new Request<VamNameRequest>(new VamNameRequest() { VamID = vamid,Price=pr });
            s.Function = "GetVamName";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        /// <summary>
        /// Transfer methods come in pairs that share one payload type: the Check variant leaves out
        /// Description and uses HavalehCheck, and the Set or Request variant adds Description under
        /// its own function name.
        /// </summary>
        public async static Task<Response> SetVamHavalehRequest(long vamidDest,long hid,int hesabType,long price,string dscription)
        {
            Request<VamHavalehRequest> s = new Request<VamHavalehRequest>(new VamHavalehRequest() { VamIDDest = vamidDest,HesabID=hid,HesabType=hesabType,Price=price,Description=dscription });
            s.Function = "VamHavalehRequest";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        public async static Task<Response> VamHavalehCheck(long vamidDest, long hid, int hesabType, long price)
        {
            Request<VamHavalehRequest> s = new Request<VamHavalehRequest>(new VamHavalehRequest() { VamIDDest = vamidDest, HesabID = hid, HesabType = hesabType, Price = price});
            // All four Check methods send the same function name, HavalehCheck, and differ only in
            // payload type and fields.
            s.Function = "HavalehCheck";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        public async static Task<Response> SetLocalHavalehRequest(long hesabdest, long hid, int hesabType, long price, string description)
        {
            Request<LocalHavalehRequest> s = new Request<LocalHavalehRequest>(new LocalHavalehRequest() { HesabDest=hesabdest, HesabID = hid, HesabType = hesabType, Price = price, Description = description });
            s.Function = "LocalHavalehRequest";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        public async static Task<Response> LocalHavalehCheck(long hesabdest, long hid, int hesabType, long price)
        {
            Request<LocalHavalehRequest> s = new Request<LocalHavalehRequest>(new LocalHavalehRequest() { HesabDest = hesabdest, HesabID = hid, HesabType = hesabType, Price = price });

            s.Function = "HavalehCheck";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        public async static Task<Response> CardHavalehRequest(string card,long hid,int hesabType,long price,string description)
    {
        Request<CardHavalehRequest> s = new Request<CardHavalehRequest>(new CardHavalehRequest() { CardNumber= card,HesabID = hid, HesabType = hesabType, Price = price, Description = description });

        s.Function = "CardHavalehRequest";
        s.fillDataBody();
        try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
    }

    public async static Task<Response> CardHavalehCheck(string card, long hid, int hesabType, long price)
    {
        Request<CardHavalehRequest> s = new Request<CardHavalehRequest>(new CardHavalehRequest() { CardNumber=card, HesabID = hid, HesabType = hesabType, Price = price });

        s.Function = "HavalehCheck";
        s.fillDataBody();
        try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
    }

    /// <summary>
    /// Besides the account and price fields, this check also sends FirstName and LastName with the
    /// SHABA value.
    /// </summary>
    public async static Task<Response> ShabaHavalehCheck(string shaba,string firstName,string lastName, long hesabid, int hesabType, long pirce)
    {
        Request<ShabaHavalehRequset> s = new Request<ShabaHavalehRequset>(new ShabaHavalehRequset() { SHABA=shaba, FirstName= firstName, LastName= lastName,HesabID = hesabid, HesabType = hesabType, Price = pirce});
        s.Function = "HavalehCheck";
        s.fillDataBody();
        try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
    }

    public async static Task<Response> SetShabaHavalehRequest(string shaba, string firstName, string lastName, long hesabid, int hesabType, long pirce, string description)
        {
            Request<ShabaHavalehRequset> s = new Request<ShabaHavalehRequset>(new ShabaHavalehRequset() { SHABA = shaba, FirstName = firstName, LastName = lastName, HesabID = hesabid, HesabType = hesabType, Price = pirce,Description=description });

            s.Function = "ShabaHavalehRequest";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        public async static Task<Response> GetSignInfo(long id)
        {
            Request<SignInfoRequest> s = new Request<SignInfoRequest>(new SignInfoRequest() {SignID=id});
            s.Function = "GetSignInfo";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        /// <summary>
        /// Reuses SignInfoRequest, adding Code to the SignID that GetSignInfo sends on its own.
        /// </summary>
        public async static Task<Response> SetSign(long sid,string code)
        {
            Request<SignInfoRequest> s = new Request<SignInfoRequest>(new SignInfoRequest() {  SignID=sid,Code=code });
            s.Function = "SetSign";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }


        public static async Task<Response> GetTransferInfo(long hid,string type)
        {
            Request<GetTransferInfoRequest> s = new Request<GetTransferInfoRequest>(new GetTransferInfoRequest() { HavalehID = hid ,Type=type});
            s.Function = "GetTransferInfo";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }


        public static async Task<Response> DisableCard(string cardNumber,int type)
        {
            Request<DisableCardRequest> s = new Request<DisableCardRequest>(new DisableCardRequest() { CardNumber = cardNumber,Type=type});
            s.Function = "DisableCard";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }


        public static async Task<Response> GhabzRequest(string shenase,string payshenase,long hesabid,int hesabtype,long price,string description)
        {
            Request<GhabzRequest> s = new Request<GhabzRequest>(new GhabzRequest() { Shenase = shenase,PayShenase=payshenase,HesabID=hesabid,HesabType=hesabtype,Price=price,Description=description });
            s.Function = "GhabzPaymentRequest";
            s.fillDataBody();
            try { return await WSHandler.SendMessageAsync(s); } catch { return null; }
        }

        /// <summary>
        /// Returns null both when the send fails and when the body cannot be read as a list.
        /// </summary>
        public static async Task<List<FavModel>> getFavList(string type)
        {
            Request<FavRequest> s = new Request<FavRequest>(new FavRequest() { Type = type });
            s.Function = "FavListRequest";
            s.fillDataBody();
            try { var r = await WSHandler.SendMessageAsync(s);
                // Unlike the r?. pattern above, r is dereferenced directly here; a null response
                // throws NullReferenceException, and the catch turns that into a null list.
                return r.GetBodyClass<List<FavModel>>(typeof(List<FavModel>));
            } catch { return null; }
        }

        /// <summary>
        /// This method and the next two have no try/catch. Network failures still come back as null
        /// from SendMessageAsync, but exceptions raised before its send block reach the caller.
        /// </summary>
        public static async Task<Response> DeleteFavHesab(string type, string hesabid)
        {
            Request<FavModel> s = new Request<FavModel>(new FavModel() {HesabID=hesabid, Type = type});
            s.Function = "RequestDeleteFavHesab";
            s.fillDataBody();
            return await WSHandler.SendMessageAsync(s);
        }

        public static async Task<Response> AddFavHesab(string type, string hesabid,string name)
        {
            Request<FavModel> s = new Request<FavModel>(new FavModel() { HesabID = hesabid, Type = type,Name=name });
            s.Function = "RequestAddFavHesab";
            s.fillDataBody();
            return await WSHandler.SendMessageAsync(s);
        }

        public static async Task<Response> OTPPin2Request(string panCard, long hesabid, int hesabtype)
        {
            Request<Pin2OTPRequest> s = new Request<Pin2OTPRequest>(new Pin2OTPRequest() { CardPan = panCard, HesabID = hesabid, HesabType = hesabtype });
            s.Function = "RequestOTPPass2";
            s.fillDataBody();
            return await WSHandler.SendMessageAsync(s);
        }
    }

    /// <summary>
    /// Storage has no initializer, so it stays null until something assigns it; any indexer access
    /// before then throws NullReferenceException.
    /// </summary>
    public static class Session
    {
        public static Dictionary<string,object> Storage { get; set; }
    }

    public class WSHandler
    {

        /// <summary>
        /// Returns the parsed, decrypted Response, or null when posting, reading or decrypting
        /// throws. ReadyForSend, the server address lookup and handler creation run outside the
        /// try, so their exceptions propagate.
        /// </summary>
        public async static Task<Response> SendMessageAsync<T>(Request<T> message)
        {

            try
            {
                // Attaching Info is best effort: if the IConstant implementation is missing or
                // Info throws, DI keeps its previous value and sending continues.
                message.DI = DependencyService.Get<IConstant>().Info;
            }
            catch
            {
                
            }
            // Runs after DI is assigned, so it sees the Info value.
            message.ReadyForSend();
            string serverfile = DependencyService.Get<IConstant>().ServerAddress;

            // A new HttpClient is created on each call, using the platform handler from
            // IAppControl.gethandler.
            HttpClient client = new HttpClient(DependencyService.Get<IAppControl>().gethandler());
            // The timeout is 45 seconds; a slower reply cancels the request with
            // TaskCanceledException, which the catch below turns into null.
            client.Timeout = new TimeSpan(0, 0, 45);

            try
            {
                // The HTTP status code is not checked: any body is parsed as a Response, and a
                // body that cannot be read as one throws into the catch.
                HttpResponseMessage response = await client.PostAsJsonAsync(serverfile, message);
                Response responseO = await response.Content.ReadAsAsync<Response>();
                // DecryptObject's bool result is ignored, so this depends on it changing
                // responseO's fields itself. It runs before Error and SystemError are read, so the
                // check below sees the decrypted values.
                DependencyService.Get<ICryptography>().DecryptObject(responseO, "RESPONSE_KEY_PLACEHOLDER");
                // A SystemError containing LOGIN_ anywhere sends the user to the login page; the
                // Response is still returned to the caller afterwards.
                if (responseO.Error && responseO.SystemError.Contains("LOGIN_"))
                {
                    Application.Current.MainPage = new Content_Pages.Login(responseO.UserError);
                }
                return responseO;
            }
            catch (Exception ex)
            {
                Response r = new Response();
                r.DataBody = ex.Message + " - " + serverfile + System.Environment.NewLine + ex.InnerException?.Message;
                string s = ex.Message;
                return null;
            }
        }
    }
}
