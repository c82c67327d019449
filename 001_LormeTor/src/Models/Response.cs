/*
 * Holds a server reply and offers views of its DataBody: jsonObject and JsonArray re-parse it with
 * System.Json on every access, and GetBodyClass deserializes it with Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Json;
using System.IO;

namespace LormeTor.Models
{ 
    public class Response
    {
        public int ResponseCode { get; set; }
        public string DataBody { get; set; }
        public bool Error { get; set; }
        public string UserError { get; set; }
        public string SystemError { get; set; }
        public JsonObject jsonObject
        {
            // The as-cast yields null when DataBody parses to a different JSON shape, such as an
            // array.
            get => System.Json.JsonValue.Parse(DataBody) as JsonObject; 
        }
        public JsonArray JsonArray
        {
            get => System.Json.JsonValue.Parse(DataBody) as JsonArray;
        }
        private Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
        public T GetBodyClass<T>(Type type)
        {
            try
            {
                JsonSerializer serializer = JsonSerializer.CreateDefault();
                JsonReader reader = new JsonTextReader(new StringReader(DataBody));
                return (T)serializer.Deserialize<T>(reader);
            }
            catch(Exception ex)
            {
                // Failures are kept in SystemError and default(T) is returned, so callers check
                // the result instead of catching.
                SystemError = ex.Message;
                return default(T);
            }
        }
    }
}
