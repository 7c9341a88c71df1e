// Stand-in for the MailChimp plug-in (MailChimpCore): a small working replacement; nothing is contacted. The subscribed
// addresses are kept in a file under persistentDataPath, one a line. Subscribe answers at once: an address already there
// with an error document of code 214, a malformed one with an error document of code 400, any other with success.
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Xml.Linq;
using UnityEngine;

public class MailChimpCore
{
	static MailChimpCore instance;

	public bool isErrored { get; private set; }

	public static MailChimpCore Instance()
	{
		if (instance == null)
		{
			instance = new MailChimpCore();
		}
		return instance;
	}

	public void Subscribe(string name, string email, Action<XDocument> callback)
	{
		string file = Path.Combine(Application.persistentDataPath, "MailChimp subscribers.txt");
		XDocument answer;
		if (!MailAddress.TryCreate(email, out MailAddress address) || address.Address != email)
		{
			answer = Error(400, "malformed email address");
		}
		else if (File.Exists(file) && File.ReadAllLines(file).Contains(email, StringComparer.OrdinalIgnoreCase))
		{
			answer = Error(214, email + " is already subscribed");
		}
		else
		{
			File.AppendAllLines(file, new[] { email });
			answer = new XDocument(new XElement("subscribed", new XElement("email", email)));
		}
		isErrored = answer.Root.Name == "error";
		if (callback != null)
		{
			callback(answer);
		}
	}

	static XDocument Error(int code, string message)
	{
		return new XDocument(new XElement("error", new XElement("code", code), new XElement("message", message)));
	}
}
