using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using JsonFx.Json;

//{"id":	"print_value"}
public class NetworkSimpleResponse
{
	public string id;

	public NetworkSimpleResponse()
	{
	}
}

//{"data":	"some_value"}
public class NetworkDataResponse
{
	public string data;

	public NetworkDataResponse()
	{
	}
}

/// <summary>
/// Requests run as coroutines on this object. Replies are routed by the "id" field in their JSON
/// body.
/// </summary>
public class NetworkController : MonoBehaviour 
{
	//base url (a setting: the scene, or a test, points it at another server)
	public string BASE_URL = "http://game-backend.example";

	///
	///MONOBEHAVIOURS
	///
	void Start () 
	{
	}

	///
	///PUBLIC
	///

	//Save
	public void NetworkSaveData(String data)
	{
		// The data argument is not used. The request is a plain GET to BASE_URL/save with no body.
		NetworkGet( string.Format( "{0}/{1}", BASE_URL, "save" ) );
	}
	/*
	 * REQUEST STUFF
	 */
	//wait
	private IEnumerator WaitForRequest(WWW www)
	{
		// Yielding the WWW suspends the coroutine until the request finishes or fails.
		yield return www;

		// The body is parsed only when the request reported no error, so error pages are not
		// read for an id.
		NetworkSimpleResponse nsr = www.error == null ? JsonReader.Deserialize<NetworkSimpleResponse>(www.text) : null;

		//get the id
		string id = nsr != null ? nsr.id : null;
		string data = www.text;//this is about to get all serialized

		// check for errors
		if (www.error == null)
		{
			HelperGlobals.Instance.SendMessage( string.Format("########### Network Response: {0} ########### ", id), Constants.DebugType.Message );
		
			// An id other than "save" or "print_value", or a null id, is logged and otherwise
			// ignored.
			switch(id)
			{
			case "save": NetworkResponseSave(data); break;
			case "print_value": HelperGlobals.Instance.SendMessage( string.Format("########### Print Value: {0} ########### ", data), Constants.DebugType.Message ); break;
			}
		}
		else
		{
			Debug.Log("########### Network Error ###########" + www.error);
		}  
	}

	//handle the save response
	protected void NetworkResponseSave(String data)
	{
		NetworkDataResponse ndr = JsonReader.Deserialize<NetworkDataResponse>(data);
		// If deserialization returns null, this line throws NullReferenceException.
		Debug.Log(ndr.data);
	}

	//request/get a url
	public WWW NetworkGet(string url) 
	{
		//do request
		WWW resource = new WWW(url);
		// The coroutine belongs to this MonoBehaviour. Disabling or destroying the object stops
		// reply handling.
		StartCoroutine(WaitForRequest(resource));

		// The WWW is returned so callers can check progress or read the result themselves. The
		// coroutine handles the reply regardless.
		return resource;
	}

	//get a url
	public WWW NetworkFormGet(string url, Dictionary<string, string> dict)
	{
		//loop through
		WWWForm form = new WWWForm( );

		//add fields
		foreach(KeyValuePair<string, string> pair in dict)
		{
			// A null dict throws here, before any request is sent.
			form.AddField(pair.Key, pair.Value);
		}

		//do request
		WWW resource = new WWW(url, form);
		StartCoroutine(WaitForRequest(resource));
		
		return resource;
	}

	public WWW NetworkFormCountGet(string url, Dictionary<string, int> dict)
	{
		//loop through
		WWWForm form = new WWWForm( );
		
		//add fields
		foreach(KeyValuePair<string, int> pair in dict)
		{
			// This uses the int overload of AddField, so values are sent as their decimal text.
			form.AddField(pair.Key, pair.Value);
		}
		
		//do request
		WWW resource = new WWW(url, form);
		StartCoroutine(WaitForRequest(resource));
		
		return resource;
	}

	//post a url w/ content
	public WWW NetworkPost(string url, Dictionary<string,string> post)
	{ 
		WWWForm form = new WWWForm();

		//add
		foreach(KeyValuePair<string,string> post_arg in post)
		{ 
			form.AddField(post_arg.Key, post_arg.Value);
		} 
		
		WWW resource = new WWW(url, form);
		StartCoroutine(WaitForRequest(resource)); 


		return resource;
	} 
}
