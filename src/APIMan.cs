/*
 * Requests a game access token over HTTP. An APICreds asset supplies the base address and the
 * request body. APIMan posts that body as JSON and keeps the returned text as the current token. A
 * separate call reports whether a login check endpoint answers with a success status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class GameClientAccessTokenRequestDto
{
    public string ClientName;
    public string ClientTokenString;
    public string ClientVersionString;
    public GameClientTokenType ClientTokenType;
}

/// <summary>
/// Editor asset holding the token request body and the base address that the client is built with.
/// </summary>
[CreateAssetMenu(fileName = "ApiCreds", menuName = "Scriptable Objects/ApiCreds")]
public class APICreds : ScriptableObject
{
    public GameClientAccessTokenRequestDto TokenDto;
    public string baseUri = @"https://api.storyservice.example/api/";
}


/// <summary>
/// This system manages all API requests and responses.
/// Instantiate and use this class to interact with the EVVILIX API.
/// </summary>
public class APIMan
{
    private string currentAccessToken = null;
    private HttpClient _httpClient;

    private APICreds _apiCreds;

    /// <summary>
    /// The client and its base address are fixed here, so changing baseUri on the asset later has
    /// no effect on this instance.
    /// </summary>
    public APIMan(APICreds apiCreds)
    {
        _apiCreds = apiCreds;
        _httpClient = new HttpClient();
        _httpClient.DefaultRequestHeaders.Add("User-Agent", "EVVILIX-Unity-Client");
        _httpClient.BaseAddress = new Uri(apiCreds.baseUri);
    }

    /// <summary>
    /// Fetches a new access token from the API using the client credentials.
    /// </summary>
    /// <returns></returns>
    public async Task<bool> FetchAccessToken()
    {
        var resp = await _httpClient.PostAsync("auth/gametoken", new StringContent(
            JsonUtility.ToJson(_apiCreds.TokenDto),
            Encoding.UTF8, "application/json"));

        if (resp.IsSuccessStatusCode)
        {
            // The whole response body is kept as the token, without any parsing.
            currentAccessToken = await resp.Content.ReadAsStringAsync();
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", currentAccessToken);
            Debug.Log("Access token received.");
            return true;
        }
        else
        {
            Debug.LogError("Failed to get access token: " + resp.StatusCode);
            return false;
        }
    }

    public async Task<bool> IsLoginValid()
    {
        var resp = await _httpClient.GetAsync("Game/ValidateLogin");
        return resp.IsSuccessStatusCode;
    }
}
