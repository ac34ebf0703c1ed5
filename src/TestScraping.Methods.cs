using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using PhoneNumbers;
using Microsoft.Data.Sqlite;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class TestScraping : MonoBehaviour
{
	public void ParseAddress2Y(string responseText, string id)
	{
		JArray array = JArray.Parse(responseText);

		string streetaddress = string.Empty;
		string freezip = string.Empty;
		string street = string.Empty;
		string city = string.Empty;
		string owner = string.Empty;
		string state = string.Empty;
		string address = string.Empty;

		using (var commandCheckAddress = new SqliteCommand(StringTable.boa(177019205) + EscapeSql(id) + StringTable.boa(177155891), MainDbConnection))
		using (var DataReaderaddressSQLite = commandCheckAddress.ExecuteReader())
		{
			while (DataReaderaddressSQLite.Read())
			{
				streetaddress = DataReaderaddressSQLite[StringTable.boa(177198914)].ToString();
			}
		}

		if (responseText.Contains(StringTable.boa(177093484)))
		{
			freezip = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093484)];
			street = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093503)];
			city = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177204544)];
			owner = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093490)];
			state = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093793)];
		}
		else if (responseText.Contains(StringTable.boa(177019184)))
		{
			street = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093503)];
			city = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177204544)];
			owner = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177019184)];
			state = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093793)];
		}
		else if (responseText.Contains(StringTable.boa(177093490)) && !responseText.Contains(StringTable.boa(177019184)))
		{
			street = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093503)];
			city = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177204544)];
			owner = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093490)];
			state = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093793)];
		}
		else
		{
			street = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093503)];
			city = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177204544)];
			state = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177093793)];
		}

		if (city == null)
		{
			city = (string)array[0][StringTable.boa(177198279)][StringTable.boa(177128141)];
		}

		if (freezip == null || freezip == string.Empty)
		{
			string zip = id.Split(new char[] { '+' })[0];

			if (IsAllDigits(zip))
			{
				freezip = zip;
			}
		}

		if (freezip != null)
		{
			freezip = freezip.Trim();
		}

		if (street != null)
		{
			street = street.Trim();
		}

		if (city != null)
		{
			city = city.Trim();
		}

		if (owner != null)
		{
			owner = owner.Trim();
		}

		if (state != null)
		{
			state = state.Trim();
		}

		if (freezip != string.Empty)
		{
			address = freezip.Trim() + StringTable.boa(177149554) + street.Trim();
		}
		else
		{
			address = street.Trim();
		}

		city = city.Trim();
		state = state.Trim();
		streetaddress = streetaddress.Replace(StringTable.boa(177160209), StringTable.boa(177149554));
		streetaddress = streetaddress.Replace('\'', ' ');
		city = city.Replace('\'', ' ');
		address = address.Replace('\'', ' ');

		string fulladdress = StringTable.boa(177099417) + streetaddress + StringTable.boa(177149554) + address + StringTable.boa(177149554) + city;

		string encodedKey = EncodeBase64((StringTable.boa(177102833) + AppConfig.aow + StringTable.boa(177102767) + streetaddress + StringTable.boa(177149554) + address + StringTable.boa(177149554) + city).ToLower().Replace(StringTable.boa(177155891), StringTable.boa(177203986)));

		if (city.Contains(AppConfig.aof))
		{
			fulladdress = fulladdress.Replace(' ', '+').Trim();
			fulladdress = fulladdress.Replace(StringTable.boa(177155891), StringTable.boa(177199264)).Trim();

			WriteLog(StringTable.boa(177023812), fulladdress);

			string query = StringTable.boa(177019165) + address + StringTable.boa(177113979) + city + StringTable.boa(177113941) + EscapeSql(state) + StringTable.boa(177113931) + EscapeSql(owner) + StringTable.boa(177018612) + fulladdress + StringTable.boa(177113911) + encodedKey + StringTable.boa(177128057) + EscapeSql(id) + StringTable.boa(177155891);

			ExecuteQuery(query);
		}
	}

	internal void ScrapeHtmlFields(string responseText, string id)
	{
		if (responseText.Contains(StringTable.boa(177018155)) || responseText.Contains(StringTable.boa(177018136)) || responseText.Contains(StringTable.boa(177017592)) || responseText.Contains(StringTable.boa(177017522)))
		{
			UpdateRecordIntoScraptag(id);
			return;
		}

		string phone = string.Empty;
		string telephone = string.Empty;
		string zip = string.Empty;

		string query = string.Empty;

		string zip_code = string.Empty;

		using (var commandphoneSQLite = new SqliteCommand(StringTable.boa(177017462) + EscapeSql(id) + StringTable.boa(177155891), MainDbConnection))
		using (var DataReaderSQLite = commandphoneSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				zip_code = DataReaderSQLite[StringTable.boa(177102363)].ToString();
			}
		}

		var document = new HtmlParser().ParseDocument(responseText);

		INode node = document.Body.SelectSingleNode(StringTable.boa(177017401), true);

		if (node != null)
		{
			phone = node.Text();
		}

		INode node1 = document.Body.SelectSingleNode(StringTable.boa(177017846), true);

		if (node1 != null)
		{
			telephone = node1.Text();
		}

		INode node2 = document.Body.SelectSingleNode(StringTable.boa(177017759), true);
		if (node2 == null)
		{
			node2 = document.Body.SelectSingleNode(StringTable.boa(177017714), true);
		}
		if (node2 == null)
		{
			node2 = document.Body.SelectSingleNode(StringTable.boa(177017637), true);
		}
		if (node2 == null)
		{
			node2 = document.Body.SelectSingleNode(StringTable.boa(177017625), true);
		}
		if (node2 == null)
		{
			node2 = document.Body.SelectSingleNode(StringTable.boa(177017037), true);
		}

		if (node2 != null)
		{
			zip = node2.Text().Trim();

			if (zip.Contains(StringTable.boa(177149554)))
			{
				zip = zip.Split(' ').Last();
			}

			if (zip.Length > 4)
			{
				zip = string.Empty;
			}

			if (zip == StringTable.boa(177016962))
			{
				zip = string.Empty;
			}
		}

		query = StringTable.boa(177016981) + EscapeSql(phone) + StringTable.boa(177016909) + EscapeSql(telephone) + StringTable.boa(177016923) + EscapeSql(zip) + StringTable.boa(177016871) + EscapeSql(id) + StringTable.boa(177155891);

		ExecuteQuery(query);

		if (phone != string.Empty)
		{
			query = StringTable.boa(177016843) + EscapeSql(phone) + StringTable.boa(177017321) + EscapeSql(zip_code) + StringTable.boa(177155891);

			ExecuteQuery(query);
		}

		if (telephone != string.Empty)
		{
			telephone += StringTable.boa(177017329);

			query = StringTable.boa(177017306) + EscapeSql(telephone) + StringTable.boa(177017321) + EscapeSql(zip_code) + StringTable.boa(177155891);

			ExecuteQuery(query);
		}

		if (zip != string.Empty)
		{
			query = StringTable.boa(177017265) + EscapeSql(zip) + StringTable.boa(177017321) + EscapeSql(zip_code) + StringTable.boa(177155891);

			ExecuteSecondaryQuery(query);
		}

		if (responseText.Contains(StringTable.boa(177017198)))
		{
			query = StringTable.boa(177119772) + EscapeSql(zip_code) + StringTable.boa(177155891);

			ExecuteQuery(query);

			query = StringTable.boa(177119772) + EscapeSql(zip_code) + StringTable.boa(177155891);

			ExecuteSecondaryQuery(query);
		}

		UpdateRecordStatus(id, StringTable.boa(177149940));
	}

	internal void ScrapeTableEntries(string responseText, string id)
	{
		if (responseText.Contains(StringTable.boa(177013588)) || responseText.Contains(StringTable.boa(177013542)) || responseText.Contains(StringTable.boa(177013552)) || responseText.Contains(StringTable.boa(177013506)))
		{
			UpdateRecordStatus(id, StringTable.boa(177149948));
			return;
		}

		if (responseText.Contains(StringTable.boa(177012972)))
		{
			UpdateRecordStatus(id, StringTable.boa(177149948));
			return;
		}

		string name = string.Empty;
		string location = string.Empty;
		string recordId = string.Empty;
		string contacts = string.Empty;
		string query = string.Empty;
		string title = string.Empty;
		string contactName = string.Empty;
		string contactRole = string.Empty;
		string profileLink = string.Empty;

		var document = new HtmlParser().ParseDocument(responseText);

		using (var commandSQLite = new SqliteCommand(StringTable.boa(177017165) + EscapeSql(id) + StringTable.boa(177155891), MainDbConnection))
		using (var DataReaderSQLite = commandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				recordId = DataReaderSQLite[StringTable.boa(177102363)].ToString();
			}
		}

		using (var nameCommandSQLite = new SqliteCommand(StringTable.boa(177017136) + EscapeSql(recordId) + StringTable.boa(177155891), MainDbConnection))
		using (var DataReaderSQLite = nameCommandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				name = DataReaderSQLite[StringTable.boa(177198914)].ToString();
				location = DataReaderSQLite[StringTable.boa(177204544)].ToString();
			}
		}

		name = Regex.Replace(name, StringTable.boa(177041149), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.boa(177041143), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.boa(177041097), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.boa(177041119), string.Empty, RegexOptions.IgnoreCase);
		name = name.Replace(StringTable.boa(177155200), string.Empty);
		name = name.Replace(StringTable.boa(177162149), string.Empty);
		name = name.Trim();

		List<INode> Nodelist = document.DocumentElement.SelectNodes(StringTable.boa(177204008), true);

		if (Nodelist != null)
		{
			try
			{
				foreach (IElement item in Nodelist)
				{
					contactName = string.Empty;
					contactRole = string.Empty;
					profileLink = string.Empty;
					string snippet = string.Empty;

					INode titleNode = item.SelectSingleNode(StringTable.boa(177041105), true);

					if (titleNode != null)
					{
						title = titleNode.Text();

						IElement linkContainer = item.QuerySelectorAll(StringTable.boa(177041085)).FirstOrDefault();

						if (linkContainer != null)
						{
							profileLink = linkContainer.QuerySelectorAll(StringTable.boa(177195102)).FirstOrDefault()?.Attributes[StringTable.boa(177195435)].Value;
						}
					}

					INode snippetNode = item.SelectSingleNode(StringTable.boa(177041033), true);

					if (snippetNode != null)
					{
						snippet = snippetNode.Text();
					}

					string heading = title.Split(new char[] { '|' })[0].Trim();

					if (heading.Contains(StringTable.boa(177205099)))
					{
						heading = heading.Split(new string[] { StringTable.boa(177205099) }, StringSplitOptions.None)[0].Trim();
					}

					title = Regex.Replace(title, StringTable.boa(177040975), StringTable.boa(177153982), RegexOptions.IgnoreCase);

					try
					{
						contactName = title.Split(new char[] { '-' })[0].Trim();
						contactRole = title.Split(new char[] { '-' })[1].Trim();
					}
					catch (Exception)
					{
					}

					contactRole = contactRole.Replace(StringTable.boa(177040975), StringTable.boa(177153982));
					contactRole = contactRole.Replace(StringTable.boa(177040963), string.Empty);
					contactRole = Regex.Replace(contactRole, StringTable.boa(177040975), StringTable.boa(177153982), RegexOptions.IgnoreCase);

					contactName = contactName.Replace(StringTable.boa(177162316), StringTable.boa(177149554));
					contactName = contactName.Replace(StringTable.boa(177040940), StringTable.boa(177155891));
					contactName = contactName.Replace(StringTable.boa(177155891), StringTable.boa(177203986));

					if (contactName.Contains(StringTable.boa(177040929)) || contactName.Contains(StringTable.boa(177040944)) || contactName.Contains(StringTable.boa(177040903)) || contactName.Contains(name) || contactName.Contains(StringTable.boa(177040918)) || contactName.Contains(StringTable.boa(177041384)) || contactRole.Contains(StringTable.boa(177040929)) || contactRole.Contains(StringTable.boa(177119629)) || contactRole.Contains(StringTable.boa(177041406)))
					{
						contactName = string.Empty;
						contactRole = string.Empty;
					}

					if (heading.IndexOf(name, 0, StringComparison.CurrentCultureIgnoreCase) != -1 && snippet.Contains(location) && contactName != name && contactName != string.Empty && !contacts.Contains(contactName) && !contactName.Contains(name) && !contactName.Contains(StringTable.boa(177040929)) && !contactRole.Contains(StringTable.boa(177040929)) && !contactName.Contains(StringTable.boa(177041393)) && !contactRole.Contains(StringTable.boa(177041393)))
					{
						contacts = contacts + StringTable.boa(177155215) + contactName + StringTable.boa(177165815) + contactRole + StringTable.boa(177155216);

						string contact = contactName + StringTable.boa(177165815) + contactRole + StringTable.boa(177155216);

						profileLink = profileLink.Replace(StringTable.boa(177159665), string.Empty);
						profileLink = profileLink.Replace(StringTable.boa(177159651), string.Empty);
						profileLink = profileLink.Replace(StringTable.boa(177204718), string.Empty);

						query = StringTable.boa(177041348) + EscapeSql(contact) + StringTable.boa(177158814) + EscapeSql(profileLink) + StringTable.boa(177158814) + EscapeSql(recordId) + StringTable.boa(177158800);

						ExecuteQuery(query);

						string logEntry = StringTable.boa(177041281) + profileLink;

						WriteLog(StringTable.boa(177119629), logEntry);
					}
				}

				if (contacts != string.Empty)
				{
					contacts = contacts.Remove(0, 1).Trim();

					contacts = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(contacts.ToLower());

					query = StringTable.boa(177041221) + EscapeSql(contacts) + StringTable.boa(177041212) + EscapeSql(id) + StringTable.boa(177155891);

					ExecuteQuery(query);

					UpdateRecordStatus(id, StringTable.boa(177149940));
				}
				else
				{
					UpdateRecordIntoScraptag(id);
				}
			}
			catch
			{
			}
		}
		else
		{
			UpdateRecordIntoScraptag(id);
		}
	}

	internal void ScrapeFirstLink(string responseText, string id)
	{
		lock (lockGate)
		{
			if (responseText.Contains(StringTable.boa(177040599)))
			{
				UpdateRecord(id);
				return;
			}

			string link = string.Empty;

			var htmlDocument = new HtmlAgilityPack.HtmlDocument();

			using (var stream = new MemoryStream(Encoding.Default.GetBytes(responseText)))
			{
				htmlDocument.Load(stream);
			}

			HtmlAgilityPack.HtmlNodeCollection Nodelist = htmlDocument.DocumentNode.SelectNodes(StringTable.boa(177086920));

			if (Nodelist != null)
			{
				foreach (HtmlAgilityPack.HtmlNode item in Nodelist)
				{
					try
					{
						HtmlAgilityPack.HtmlNode linkNode = item.SelectSingleNode(StringTable.boa(177040546));

						if (linkNode != null)
						{
							link = linkNode.Attributes[StringTable.boa(177195435)].Value;

							if (link.Contains(StringTable.boa(177040516)) && !link.Contains(StringTable.boa(177040533)) && !link.Contains(StringTable.boa(177040504)) && !linkNode.InnerHtml.Contains(StringTable.boa(177040454)))
							{
								string query = string.Concat(StringTable.boa(177040465), EscapeSql(link), StringTable.boa(177040398), EscapeSql(id), StringTable.boa(177155891));

								ExecuteQuery(query);

								SetRecordStatus(id, StringTable.boa(177149940));
								break;
							}
						}
					}
					catch
					{
					}
				}
			}

			SetRecordStatus(id, StringTable.boa(177149940));
		}
	}

	internal void ScrapeNodeFields(string responseText, string id)
	{
		var document = new HtmlParser().ParseDocument(responseText);

		List<INode> Nodelist = document.DocumentElement.SelectNodes(StringTable.boa(177086920), true);

		if (Nodelist != null)
		{
			foreach (IElement item in Nodelist)
			{
				string name = string.Empty;
				string phone = string.Empty;
				string address = string.Empty;
				string city = string.Empty;
				string zip = string.Empty;
				string extra = string.Empty;

				try
				{
					var node = item.SelectSingleNode(StringTable.boa(177040404), true);

					if (node != null)
					{
						name = node.Text();
						name = name.Trim();
					}

					var node1 = item.SelectSingleNode(StringTable.boa(177040808), true);

					if (node1 != null)
					{
						phone = node1.Text();
						phone = phone.Trim();
					}

					var node2 = item.SelectSingleNode(StringTable.boa(177040740), true);

					if (node2 != null)
					{
						address = node2.Text();
						address = address.Trim();
					}

					var node3 = item.SelectSingleNode(StringTable.boa(177040672), true);

					if (node3 != null)
					{
						city = node3.Text();
						city = city.Trim();
					}

					var node4 = item.SelectSingleNode(StringTable.boa(177040124), true);

					if (node4 != null)
					{
						zip = node4.Text();
						zip = zip.Trim();
					}

					var node5 = item.SelectSingleNode(StringTable.boa(177040056), true);

					if (node5 != null)
					{
						extra = node5.Text();
						extra = extra.Trim();
					}
				}
				catch
				{
					SetRecordStatus(id, StringTable.boa(177149948));
				}

				string query = StringTable.boa(177039944) + EscapeSql(name) + StringTable.boa(177039910) + EscapeSql(phone) + StringTable.boa(177039884) + EscapeSql(address) + StringTable.boa(177039894) + EscapeSql(city) + StringTable.boa(177040373) + EscapeSql(zip) + StringTable.boa(177040322) + EscapeSql(extra) + StringTable.boa(177040292) + EscapeSql(id) + StringTable.boa(177155891);

				ExecuteQuery(query);
			}
		}
		else
		{
			SetRecordStatus(id, StringTable.boa(177149948));
		}

		SetRecordStatus(id, StringTable.boa(177149940));
	}

	internal void FormatPhoneNumber(string number, string region, string id)
	{
		try
		{
			PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

			PhoneNumber phoneNumber = phoneUtil.Parse(number, region);

			bool isValid = phoneUtil.IsValidNumber(phoneNumber);

			PhoneNumberType numberType = phoneUtil.GetNumberType(phoneNumber);

			string national = phoneUtil.Format(phoneNumber, PhoneNumberFormat.NATIONAL);
			string international = phoneUtil.Format(phoneNumber, PhoneNumberFormat.INTERNATIONAL);
			string rfc = phoneUtil.Format(phoneNumber, PhoneNumberFormat.RFC3966);
			string extra = string.Empty;

			string query = StringTable.boa(177039944) + isValid.ToString() + StringTable.boa(177039910) + numberType.ToString() + StringTable.boa(177039884) + EscapeSql(national) + StringTable.boa(177039894) + EscapeSql(international) + StringTable.boa(177040373) + EscapeSql(rfc) + StringTable.boa(177040322) + extra + StringTable.boa(177099270) + EscapeSql(id) + StringTable.boa(177155891);

			ExecuteQuery(query);
		}
		catch
		{
		}
	}

	internal void ProcessLeadJson(string responseText, string id)
	{
		lock (lockGate)
		{
			string json = responseText;

			json = json.Replace(StringTable.boa(177175598), string.Empty);

			try
			{
				string responseValue = JsonConvert.DeserializeObject<JsonParser1.Models.FindThatLeadTopItem>(json).ToString();

				if (responseValue.Length > 0)
				{
					string firstLine = responseValue.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)[0].Trim();

					if (firstLine == StringTable.boa(177040245))
					{
						firstLine = string.Empty;
					}

					string query = StringTable.boa(177040206) + EscapeSql(firstLine) + StringTable.boa(177040166) + EscapeSql(id) + StringTable.boa(177155891);

					ExecuteQuery(query);
				}
			}
			catch
			{
			}

			UpdateRecordStatus(id, StringTable.boa(177149948));
		}
	}

	internal void ParseCoordinates(string responseText, string id)
	{
		if (responseText == string.Empty || responseText.Contains(StringTable.boa(177040139)))
		{
			UpdateRecordStatus(id, StringTable.boa(177149948));
			return;
		}

		UpdateRecordStatus(id, StringTable.boa(177149940));

		string recordId = string.Empty;

		using (var commandSQLite = new SqliteCommand(string.Concat(StringTable.boa(177040153), EscapeSql(id), StringTable.boa(177155891)), MainDbConnection))
		using (var DataReaderSQLite = commandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				recordId = DataReaderSQLite[StringTable.boa(177102363)].ToString();
			}
		}

		try
		{
			string[] parts = responseText.Split(new string[] { StringTable.boa(177178407) }, StringSplitOptions.None);

			object[] args = new object[] { parts[0] };

			string latitude = (string)DynamicInvoker.a().emj(DynamicInvoker.amf(), "", args);
			latitude = latitude.Replace(StringTable.boa(177092394), string.Empty).Trim();
			latitude = latitude.Replace(',', '.');

			args = new object[] { parts[1] };

			string longitude = (string)DynamicInvoker.a().emj(DynamicInvoker.amf(), "", args);
			longitude = longitude.Replace(StringTable.boa(177092394), string.Empty).Trim();

			if (AppConfig.asi)
			{
				UnityEngine.Debug.Log(string.Concat(id, StringTable.boa(177160272), latitude, StringTable.boa(177160272), longitude));
			}

			string query = string.Concat(StringTable.boa(177039603), EscapeSql(latitude), StringTable.boa(177039530), EscapeSql(longitude), StringTable.boa(177099270), EscapeSql(recordId), StringTable.boa(177155891));

			ExecuteQuery(query);

			query = string.Concat(StringTable.boa(177039603), EscapeSql(latitude), StringTable.boa(177039530), EscapeSql(longitude), StringTable.boa(177099270), EscapeSql(recordId), StringTable.boa(177155891));

			ExecuteSecondaryQuery(query);
		}
		catch
		{
		}
	}

	private static string EscapeSql(string value)
	{
		if (value == null)
		{
			return null;
		}

		return value.Replace("'", "''");
	}
}
