// Stand-in for the MailChimp plug-in (MailChimpCore): nothing is contacted; Subscribe answers at once with an error document.
using System;
using System.Xml.Linq;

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
		isErrored = true;
		if (callback != null)
		{
			callback(new XDocument(new XElement("error", new XElement("message", "stand-in: MailChimp is not contacted"))));
		}
	}
}
