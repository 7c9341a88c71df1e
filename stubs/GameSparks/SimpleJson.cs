// Stand-in for the GameSparks SDK's SimpleJson: its object and array types (the stand-in server
// itself answers with Dictionary<string, object> and List<object>).
using System.Collections.Generic;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object> { }

	public class JsonArray : List<object> { }
}
