// Stand-in for the GameSparks SDK (GameSparks.Core request and response bases): a request is a
// JSON object that Send hands to the server stand-in (GSStandIn).
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse, new()
	{
		protected readonly IDictionary<string, object> data;

		protected GSTypedRequest(string requestClass)
		{
			data = new Dictionary<string, object>();
			data["@class"] = requestClass;
		}

		protected GSTypedRequest(IDictionary<string, object> data)
		{
			this.data = data;
		}

		/// <summary>Every request is answered here, so durable requests behave like the others.</summary>
		public TRequest SetDurable(bool durable)
		{
			return (TRequest)this;
		}

		/// <summary>The answer comes on a later frame.</summary>
		public void Send(Action<TResponse> callback)
		{
			GSStandIn.Send(data, (json) => {
				TResponse response = new TResponse();
				response.JSONData = json;
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}

	public class GSTypedResponse
	{
		/// <summary>The response object as the server sent it.</summary>
		public IDictionary<string, object> JSONData { get; internal set; }

		public bool HasErrors
		{
			get { return JSONData != null && JSONData.ContainsKey("error"); }
		}
	}

	public class GSData
	{
		public GSData(IDictionary<string, object> data)
		{
			BaseData = data;
		}

		public IDictionary<string, object> BaseData { get; private set; }
	}
}
