/*
 * Wraps dictionaries as encrypted JSON for cloud code calls and turns encrypted JSON strings back
 * into dictionaries, lists or JsonObjects; every method builds a new ISec from the same
 * CIPHER_PASS, so both directions share one key.
 */
using Parse;
using Newtonsoft.Json;
using System.Collections.Generic;

public static class SecureUtils {
    private const string CIPHER_PASS = "CIPHER_PASSWORD_PLACEHOLDER";
    public static string EncryptDictionary(Dictionary<string, object> valueParams) {
        ISec cipher = new ISec(CIPHER_PASS);
        // Serialization happens first, so the cipher always receives a JSON string.
        return cipher.EncryptS(JsonConvert.SerializeObject(valueParams));
    }
    public static Dictionary<string, object> EncryptCloudCodeParams(Dictionary<string, object> valueParams) {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // Cloud code receives a single "values" entry holding the whole encrypted dictionary.
        parameters.Add("values", EncryptDictionary(valueParams));
        return parameters;
    }

    public static List<JsonObject> DecryptParseObjectList(string encryptedString) {
        List<Dictionary<string, object>> dictionaryList = DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);

        List<JsonObject> jsonList = new List<JsonObject>();
        for (int i = 0; i < dictionaryList.Count; i++) {
            // Each decoded dictionary is wrapped in its own JsonObject, keeping list order.
            jsonList.Add(new JsonObject(dictionaryList[i]));
        }
        return jsonList;
    }

    public static List<Dictionary<string, object>> DecryptDictionaryList(string encryptedString) {
        return DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);
    }

    public static Dictionary<string, object> DecryptDictionary(string encryptedString) {
        return DecryptAndDeserialize<Dictionary<string, object>>(encryptedString); 
    }

    public static T DecryptAndDeserialize<T>(string encryptedSerializedString) {
        ISec cipher = new ISec(CIPHER_PASS);
        string decryptedString;
        // When TryDecryptS fails the result is default(T), which is null for the list and
        // dictionary types used above.
        if (cipher.TryDecryptS(encryptedSerializedString, out decryptedString)) {
            return JsonConvert.DeserializeObject<T>(decryptedString);
        }
        return default(T);
    }
    public static string Decrypt(string encrytedString) {
        ISec cipher = new ISec(CIPHER_PASS);
        string result;
        if (cipher.TryDecryptS(encrytedString, out result)) {
            return result;
        }
        // Failure returns string.Empty instead of throwing.
        return string.Empty;
    }
}
