// Stands in for Steamworks.NET's Callback<T>, CallResult<T> and SteamAPICall_t: handlers that SteamAPI.RunCallbacks calls.
namespace Steamworks
{
	/// <summary>The handle of an asynchronous Steam call; 0 is the invalid handle.</summary>
	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	/// <summary>A handler for every callback of type T that Steam posts.</summary>
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		readonly DispatchDelegate _func;

		Callback(DispatchDelegate func) { _func = func; }

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			SteamAPI.Handlers.Add(callback);
			return callback;
		}

		internal static void Dispatch(T data)
		{
			foreach (object handler in SteamAPI.Handlers.ToArray())
			{
				Callback<T> callback = handler as Callback<T>;
				if (callback != null) callback._func(data);
			}
		}
	}

	/// <summary>A handler for the result of the one call it was last Set to.</summary>
	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		readonly APIDispatchDelegate _func;
		SteamAPICall_t _call;

		CallResult(APIDispatchDelegate func) { _func = func; }

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			CallResult<T> result = new CallResult<T>(func);
			SteamAPI.Handlers.Add(result);
			return result;
		}

		/// <summary>Binds the handler to this call (replacing an earlier one).</summary>
		public void Set(SteamAPICall_t hAPICall)
		{
			_call = hAPICall;
		}

		internal static void Dispatch(SteamAPICall_t call, T data)
		{
			foreach (object handler in SteamAPI.Handlers.ToArray())
			{
				CallResult<T> result = handler as CallResult<T>;
				if (result == null || result._call.m_SteamAPICall != call.m_SteamAPICall) continue;
				result._call = new SteamAPICall_t(0);
				result._func(data, false);
			}
		}
	}
}
