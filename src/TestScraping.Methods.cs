/*
 * Methods of a partial MonoBehaviour that take a fetched response body (a JSON array or an HTML
 * page) plus a record id, pull fields out of it and write them back as SQL text. Each statement is
 * built by joining table strings with values passed through EscapeSql, then run by ExecuteQuery or
 * ExecuteSecondaryQuery. Several methods first read a related value from MainDbConnection keyed by
 * id, then parse, then mark the record with UpdateRecordStatus using one of two table strings
 * (177149940 or 177149948), or with UpdateRecordIntoScraptag or UpdateRecord. ScrapeFirstLink and
 * ProcessLeadJson hold lockGate for their whole body, so those two never run at the same time.
 */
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
	/// <summary>
	/// Reads only the first element of the JSON array and, in it, the object under one table-string
	/// key. An empty array or a body that is not a JSON array throws out of this method, because
	/// nothing here catches.
	/// </summary>
	public void ParseAddress2Y(string responseText, string id)
	{
		JArray array = JArray.Parse(responseText);

		string streetaddress = string.Empty;
		string postcode = string.Empty;
		string street = string.Empty;
		string city = string.Empty;
		string owner = string.Empty;
		string state = string.Empty;
		string address = string.Empty;

		// If several rows match, the last row read wins. If none match, streetaddress stays empty.
		using (var commandCheckAddress = new SqliteCommand(StringTable.Get(177019205) + EscapeSql(id) + StringTable.Get(177155891), MainDbConnection))
		using (var DataReaderaddressSQLite = commandCheckAddress.ExecuteReader())
		{
			while (DataReaderaddressSQLite.Read())
			{
				streetaddress = DataReaderaddressSQLite[StringTable.Get(177198914)].ToString();
			}
		}

		// The branch is picked by a plain substring test on the raw response text, not by checking
		// the parsed keys. Only this first branch fills postcode. The other branches differ in
		// which key, if any, supplies owner.
		if (responseText.Contains(StringTable.Get(177093484)))
		{
			postcode = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093484)];
			street = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093503)];
			city = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177204544)];
			owner = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093490)];
			state = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093793)];
		}
		else if (responseText.Contains(StringTable.Get(177019184)))
		{
			street = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093503)];
			city = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177204544)];
			owner = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177019184)];
			state = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093793)];
		}
		else if (responseText.Contains(StringTable.Get(177093490)) && !responseText.Contains(StringTable.Get(177019184)))
		{
			street = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093503)];
			city = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177204544)];
			owner = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093490)];
			state = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093793)];
		}
		else
		{
			street = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093503)];
			city = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177204544)];
			state = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177093793)];
		}

		// Indexing a JObject with a missing key yields null, and the string cast keeps it null. So
		// a missing primary city key falls back to a second key.
		if (city == null)
		{
			city = (string)array[0][StringTable.Get(177198279)][StringTable.Get(177128141)];
		}

		// Falls back to the part of id before the first '+'. For example, id "4051+x" gives
		// "4051", which is kept only if IsAllDigits accepts it. Split always returns at least one
		// element, so index 0 cannot fail.
		if (postcode == null || postcode == string.Empty)
		{
			string zip = id.Split(new char[] { '+' })[0];

			if (IsAllDigits(zip))
			{
				postcode = zip;
			}
		}

		if (postcode != null)
		{
			postcode = postcode.Trim();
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

		// With a postcode, address is postcode, a table-string separator and street; without one,
		// it is street alone.
		if (!string.IsNullOrEmpty(postcode))
		{
			address = postcode.Trim() + StringTable.Get(177149554) + street.Trim();
		}
		else
		{
			address = street.Trim();
		}

		city = city.Trim();
		state = state.Trim();
		// streetaddress, city and address are spliced into SQL below without EscapeSql. Turning
		// single quotes into spaces here keeps them from ending the SQL string literal.
		streetaddress = streetaddress.Replace(StringTable.Get(177160209), StringTable.Get(177149554));
		streetaddress = streetaddress.Replace('\'', ' ');
		city = city.Replace('\'', ' ');
		address = address.Replace('\'', ' ');

		string fulladdress = StringTable.Get(177099417) + streetaddress + StringTable.Get(177149554) + address + StringTable.Get(177149554) + city;

		// The key is the lower-cased text of AppConfig.aow followed by the address parts, with one
		// table substring replaced, then base64-encoded. The same inputs always give the same key.
		string encodedKey = EncodeBase64((StringTable.Get(177102833) + AppConfig.aow + StringTable.Get(177102767) + streetaddress + StringTable.Get(177149554) + address + StringTable.Get(177149554) + city).ToLower().Replace(StringTable.Get(177155891), StringTable.Get(177203986)));

		// Nothing is logged or written unless city contains AppConfig.aof.
		if (city.Contains(AppConfig.aof))
		{
			// Spaces become '+' and one table substring is swapped before the value is logged and
			// stored.
			fulladdress = fulladdress.Replace(' ', '+').Trim();
			fulladdress = fulladdress.Replace(StringTable.Get(177155891), StringTable.Get(177199264)).Trim();

			WriteLog(StringTable.Get(177023812), fulladdress);

			string query = StringTable.Get(177019165) + address + StringTable.Get(177113979) + city + StringTable.Get(177113941) + EscapeSql(state) + StringTable.Get(177113931) + EscapeSql(owner) + StringTable.Get(177018612) + fulladdress + StringTable.Get(177113911) + encodedKey + StringTable.Get(177128057) + EscapeSql(id) + StringTable.Get(177155891);

			ExecuteQuery(query);
		}
	}

	internal void ScrapeHtmlFields(string responseText, string id)
	{
		// If any of four marker strings appears, the record goes to UpdateRecordIntoScraptag and
		// no field is written.
		if (responseText.Contains(StringTable.Get(177018155)) || responseText.Contains(StringTable.Get(177018136)) || responseText.Contains(StringTable.Get(177017592)) || responseText.Contains(StringTable.Get(177017522)))
		{
			UpdateRecordIntoScraptag(id);
			return;
		}

		string phone = string.Empty;
		string telephone = string.Empty;
		string zip = string.Empty;

		string query = string.Empty;

		string zip_code = string.Empty;

		// zip_code comes from a related row (the last one read if several match). It selects which
		// rows the later phone, telephone and zip updates touch.
		using (var commandphoneSQLite = new SqliteCommand(StringTable.Get(177017462) + EscapeSql(id) + StringTable.Get(177155891), MainDbConnection))
		using (var DataReaderSQLite = commandphoneSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				zip_code = DataReaderSQLite[StringTable.Get(177102363)].ToString();
			}
		}

		var document = new HtmlParser().ParseDocument(responseText);

		INode phoneNode = document.Body.SelectSingleNode(StringTable.Get(177017401), true);

		if (phoneNode != null)
		{
			phone = phoneNode.Text();
		}

		INode telephoneNode = document.Body.SelectSingleNode(StringTable.Get(177017846), true);

		if (telephoneNode != null)
		{
			telephone = telephoneNode.Text();
		}

		// Up to five XPath expressions are tried in order; the first that matches supplies the
		// zip.
		INode zipNode = document.Body.SelectSingleNode(StringTable.Get(177017759), true);
		if (zipNode == null)
		{
			zipNode = document.Body.SelectSingleNode(StringTable.Get(177017714), true);
		}
		if (zipNode == null)
		{
			zipNode = document.Body.SelectSingleNode(StringTable.Get(177017637), true);
		}
		if (zipNode == null)
		{
			zipNode = document.Body.SelectSingleNode(StringTable.Get(177017625), true);
		}
		if (zipNode == null)
		{
			zipNode = document.Body.SelectSingleNode(StringTable.Get(177017037), true);
		}

		if (zipNode != null)
		{
			// If the trimmed text contains a table string, only its last space-separated token is
			// kept. Results longer than four characters, or equal to another table string, are
			// dropped. For example, "Town 1234" keeps "1234", while "12345" becomes empty.
			zip = zipNode.Text().Trim();

			if (zip.Contains(StringTable.Get(177149554)))
			{
				zip = zip.Split(' ').Last();
			}

			if (zip.Length > 4)
			{
				zip = string.Empty;
			}

			if (zip == StringTable.Get(177016962))
			{
				zip = string.Empty;
			}
		}

		// The record is updated even when all three values are empty.
		query = StringTable.Get(177016981) + EscapeSql(phone) + StringTable.Get(177016909) + EscapeSql(telephone) + StringTable.Get(177016923) + EscapeSql(zip) + StringTable.Get(177016871) + EscapeSql(id) + StringTable.Get(177155891);

		ExecuteQuery(query);

		if (phone != string.Empty)
		{
			query = StringTable.Get(177016843) + EscapeSql(phone) + StringTable.Get(177017321) + EscapeSql(zip_code) + StringTable.Get(177155891);

			ExecuteQuery(query);
		}

		if (telephone != string.Empty)
		{
			// A table-string suffix is added to telephone before it is written to the rows
			// matching zip_code.
			telephone += StringTable.Get(177017329);

			query = StringTable.Get(177017306) + EscapeSql(telephone) + StringTable.Get(177017321) + EscapeSql(zip_code) + StringTable.Get(177155891);

			ExecuteQuery(query);
		}

		if (zip != string.Empty)
		{
			query = StringTable.Get(177017265) + EscapeSql(zip) + StringTable.Get(177017321) + EscapeSql(zip_code) + StringTable.Get(177155891);

			// The zip goes to the secondary store, unlike the phone updates above.
			ExecuteSecondaryQuery(query);
		}

		// When this marker is present, the same statement is run against both stores.
		if (responseText.Contains(StringTable.Get(177017198)))
		{
			query = StringTable.Get(177119772) + EscapeSql(zip_code) + StringTable.Get(177155891);

			ExecuteQuery(query);

			query = StringTable.Get(177119772) + EscapeSql(zip_code) + StringTable.Get(177155891);

			ExecuteSecondaryQuery(query);
		}

		UpdateRecordStatus(id, StringTable.Get(177149940));
	}

	internal void ScrapeTableEntries(string responseText, string id)
	{
		// Either set of marker strings marks the record with status 177149948 and stops before any
		// lookup.
		if (responseText.Contains(StringTable.Get(177013588)) || responseText.Contains(StringTable.Get(177013542)) || responseText.Contains(StringTable.Get(177013552)) || responseText.Contains(StringTable.Get(177013506)))
		{
			UpdateRecordStatus(id, StringTable.Get(177149948));
			return;
		}

		if (responseText.Contains(StringTable.Get(177012972)))
		{
			UpdateRecordStatus(id, StringTable.Get(177149948));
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

		// Two-step lookup: id gives recordId, and recordId gives the name and location used to
		// filter results.
		using (var commandSQLite = new SqliteCommand(StringTable.Get(177017165) + EscapeSql(id) + StringTable.Get(177155891), MainDbConnection))
		using (var DataReaderSQLite = commandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				recordId = DataReaderSQLite[StringTable.Get(177102363)].ToString();
			}
		}

		using (var nameCommandSQLite = new SqliteCommand(StringTable.Get(177017136) + EscapeSql(recordId) + StringTable.Get(177155891), MainDbConnection))
		using (var DataReaderSQLite = nameCommandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				name = DataReaderSQLite[StringTable.Get(177198914)].ToString();
				location = DataReaderSQLite[StringTable.Get(177204544)].ToString();
			}
		}

		// Four case-insensitive regex removals and two literal removals shorten name before it is
		// used for matching.
		name = Regex.Replace(name, StringTable.Get(177041149), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.Get(177041143), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.Get(177041097), string.Empty, RegexOptions.IgnoreCase);
		name = Regex.Replace(name, StringTable.Get(177041119), string.Empty, RegexOptions.IgnoreCase);
		name = name.Replace(StringTable.Get(177155200), string.Empty);
		name = name.Replace(StringTable.Get(177162149), string.Empty);
		name = name.Trim();

		// Each result node is handled in its own try block. Any exception skips just that node,
		// with no trace.
		List<INode> Nodelist = document.DocumentElement.SelectNodes(StringTable.Get(177204008), true);

		if (Nodelist != null)
		{
			foreach (IElement item in Nodelist)
			{
				try
				{
					// title is not reset here, so a node without a title node reuses the previous
					// node's title.
					contactName = string.Empty;
					contactRole = string.Empty;
					profileLink = string.Empty;
					string snippet = string.Empty;

					INode titleNode = item.SelectSingleNode(StringTable.Get(177041105), true);

					if (titleNode != null)
					{
						title = titleNode.Text();

						IElement linkContainer = item.QuerySelectorAll(StringTable.Get(177041085)).FirstOrDefault();

						if (linkContainer != null)
						{
							// profileLink is empty when no matching element or attribute exists.
							profileLink = linkContainer.QuerySelectorAll(StringTable.Get(177195102)).FirstOrDefault()?.Attributes[StringTable.Get(177195435)]?.Value ?? string.Empty;
						}
					}

					INode snippetNode = item.SelectSingleNode(StringTable.Get(177041033), true);

					if (snippetNode != null)
					{
						snippet = snippetNode.Text();
					}

					// heading is the title text before the first '|', cut again at a table string
					// when present. It is later matched against name.
					string heading = title.Split(new char[] { '|' })[0].Trim();

					if (heading.Contains(StringTable.Get(177205099)))
					{
						heading = heading.Split(new string[] { StringTable.Get(177205099) }, StringSplitOptions.None)[0].Trim();
					}

					title = Regex.Replace(title, StringTable.Get(177040975), StringTable.Get(177153982), RegexOptions.IgnoreCase);

					// contactName is the text before the first '-', and contactRole the text after
					// it. Without a '-', index 1 throws, which is caught, so the name is kept and
					// the role stays empty. For example, "A - B" gives name "A" and role "B".
					try
					{
						contactName = title.Split(new char[] { '-' })[0].Trim();
						contactRole = title.Split(new char[] { '-' })[1].Trim();
					}
					catch (Exception)
					{
					}

					contactRole = contactRole.Replace(StringTable.Get(177040975), StringTable.Get(177153982));
					contactRole = contactRole.Replace(StringTable.Get(177040963), string.Empty);
					contactRole = Regex.Replace(contactRole, StringTable.Get(177040975), StringTable.Get(177153982), RegexOptions.IgnoreCase);

					contactName = contactName.Replace(StringTable.Get(177162316), StringTable.Get(177149554));
					contactName = contactName.Replace(StringTable.Get(177040940), StringTable.Get(177155891));
					contactName = contactName.Replace(StringTable.Get(177155891), StringTable.Get(177203986));

					// A hit on any exclusion string clears both fields. An empty name also clears
					// them, since every string contains the empty string. So with an empty name no
					// contact is ever accepted.
					if (contactName.Contains(StringTable.Get(177040929)) || contactName.Contains(StringTable.Get(177040944)) || contactName.Contains(StringTable.Get(177040903)) || contactName.Contains(name) || contactName.Contains(StringTable.Get(177040918)) || contactName.Contains(StringTable.Get(177041384)) || contactRole.Contains(StringTable.Get(177040929)) || contactRole.Contains(StringTable.Get(177119629)) || contactRole.Contains(StringTable.Get(177041406)))
					{
						contactName = string.Empty;
						contactRole = string.Empty;
					}

					// A contact is accepted only when the heading contains name (ignoring case),
					// the snippet contains location, and the contact is not already a substring of
					// contacts. The last rule stops duplicates within one page.
					if (heading.IndexOf(name, 0, StringComparison.CurrentCultureIgnoreCase) != -1 && snippet.Contains(location) && contactName != name && contactName != string.Empty && !contacts.Contains(contactName) && !contactName.Contains(name) && !contactName.Contains(StringTable.Get(177040929)) && !contactRole.Contains(StringTable.Get(177040929)) && !contactName.Contains(StringTable.Get(177041393)) && !contactRole.Contains(StringTable.Get(177041393)))
					{
						// contacts gathers every accepted entry with a prefix in front. Each
						// accepted entry is also inserted at once with its cleaned profile link
						// and recordId.
						contacts = contacts + StringTable.Get(177155215) + contactName + StringTable.Get(177165815) + contactRole + StringTable.Get(177155216);

						string contact = contactName + StringTable.Get(177165815) + contactRole + StringTable.Get(177155216);

						profileLink = profileLink.Replace(StringTable.Get(177159665), string.Empty);
						profileLink = profileLink.Replace(StringTable.Get(177159651), string.Empty);
						profileLink = profileLink.Replace(StringTable.Get(177204718), string.Empty);

						query = StringTable.Get(177041348) + EscapeSql(contact) + StringTable.Get(177158814) + EscapeSql(profileLink) + StringTable.Get(177158814) + EscapeSql(recordId) + StringTable.Get(177158800);

						ExecuteQuery(query);

						string logEntry = StringTable.Get(177041281) + profileLink;

						WriteLog(StringTable.Get(177119629), logEntry);
					}
				}
				catch
				{
				}
			}

			if (contacts != string.Empty)
			{
				// Drops the first character, which the prefix of the first entry put there. The
				// list is then title-cased using the current thread's culture.
				contacts = contacts.Remove(0, 1).Trim();

				contacts = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(contacts.ToLower());

				query = StringTable.Get(177041221) + EscapeSql(contacts) + StringTable.Get(177041212) + EscapeSql(id) + StringTable.Get(177155891);

				ExecuteQuery(query);

				UpdateRecordStatus(id, StringTable.Get(177149940));
			}
			else
			{
				// No accepted contact, or no result nodes at all, sends the record to
				// UpdateRecordIntoScraptag instead of setting a status.
				UpdateRecordIntoScraptag(id);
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
			// A marker string hands the record to UpdateRecord and skips parsing.
			if (responseText.Contains(StringTable.Get(177040599)))
			{
				UpdateRecord(id);
				return;
			}

			string link = string.Empty;

			var htmlDocument = new HtmlAgilityPack.HtmlDocument();

			// The text is turned into bytes with Encoding.Default and loaded with HtmlAgilityPack,
			// not the AngleSharp parser used elsewhere.
			using (var stream = new MemoryStream(Encoding.Default.GetBytes(responseText)))
			{
				htmlDocument.Load(stream);
			}

			HtmlAgilityPack.HtmlNodeCollection Nodelist = htmlDocument.DocumentNode.SelectNodes(StringTable.Get(177086920));

			if (Nodelist != null)
			{
				foreach (HtmlAgilityPack.HtmlNode item in Nodelist)
				{
					try
					{
						HtmlAgilityPack.HtmlNode linkNode = item.SelectSingleNode(StringTable.Get(177040546));

						if (linkNode != null)
						{
							// A link node without the attribute throws here. That is caught, and
							// the loop moves on to the next node.
							link = linkNode.Attributes[StringTable.Get(177195435)].Value;

							// Only the first link passing all substring filters is stored; break
							// ends the search.
							if (link.Contains(StringTable.Get(177040516)) && !link.Contains(StringTable.Get(177040533)) && !link.Contains(StringTable.Get(177040504)) && !linkNode.InnerHtml.Contains(StringTable.Get(177040454)))
							{
								string query = string.Concat(StringTable.Get(177040465), EscapeSql(link), StringTable.Get(177040398), EscapeSql(id), StringTable.Get(177155891));

								ExecuteQuery(query);

								UpdateRecordStatus(id, StringTable.Get(177149940));
								break;
							}
						}
					}
					catch
					{
					}
				}
			}

			// Runs whether or not a link was found, so every parsed response leaves the record
			// with status 177149940.
			UpdateRecordStatus(id, StringTable.Get(177149940));
		}
	}

	internal void ScrapeNodeFields(string responseText, string id)
	{
		var document = new HtmlParser().ParseDocument(responseText);

		List<INode> Nodelist = document.DocumentElement.SelectNodes(StringTable.Get(177086920), true);

		if (Nodelist != null)
		{
			// One insert is run for every result node, even when every field is empty.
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
					var nameNode = item.SelectSingleNode(StringTable.Get(177040404), true);

					if (nameNode != null)
					{
						name = nameNode.Text();
						name = name.Trim();
					}

					var phoneNode = item.SelectSingleNode(StringTable.Get(177040808), true);

					if (phoneNode != null)
					{
						phone = phoneNode.Text();
						phone = phone.Trim();
					}

					var addressNode = item.SelectSingleNode(StringTable.Get(177040740), true);

					if (addressNode != null)
					{
						address = addressNode.Text();
						address = address.Trim();
					}

					var cityNode = item.SelectSingleNode(StringTable.Get(177040672), true);

					if (cityNode != null)
					{
						city = cityNode.Text();
						city = city.Trim();
					}

					var zipNode = item.SelectSingleNode(StringTable.Get(177040124), true);

					if (zipNode != null)
					{
						zip = zipNode.Text();
						zip = zip.Trim();
					}

					var extraNode = item.SelectSingleNode(StringTable.Get(177040056), true);

					if (extraNode != null)
					{
						extra = extraNode.Text();
						extra = extra.Trim();
					}
				}
				catch
				{
					// A failure sets status 177149948, but the insert below still runs with
					// whatever fields were read. The final status call then overwrites that status
					// with 177149940.
					UpdateRecordStatus(id, StringTable.Get(177149948));
				}

				string query = StringTable.Get(177039944) + EscapeSql(name) + StringTable.Get(177039910) + EscapeSql(phone) + StringTable.Get(177039884) + EscapeSql(address) + StringTable.Get(177039894) + EscapeSql(city) + StringTable.Get(177040373) + EscapeSql(zip) + StringTable.Get(177040322) + EscapeSql(extra) + StringTable.Get(177040292) + EscapeSql(id) + StringTable.Get(177155891);

				ExecuteQuery(query);
			}
		}
		else
		{
			// No result nodes at all marks the record with status 177149948 and writes nothing.
			UpdateRecordStatus(id, StringTable.Get(177149948));
			return;
		}

		UpdateRecordStatus(id, StringTable.Get(177149940));
	}

	internal void FormatPhoneNumber(string number, string region, string id)
	{
		try
		{
			PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

			// Parses with region as the default region for numbers written without a country code.
			// An unparsable number throws, which is caught below, and nothing is written.
			PhoneNumber phoneNumber = phoneUtil.Parse(number, region);

			bool isValid = phoneUtil.IsValidNumber(phoneNumber);

			PhoneNumberType numberType = phoneUtil.GetNumberType(phoneNumber);

			string national = phoneUtil.Format(phoneNumber, PhoneNumberFormat.NATIONAL);
			string international = phoneUtil.Format(phoneNumber, PhoneNumberFormat.INTERNATIONAL);
			string rfc = phoneUtil.Format(phoneNumber, PhoneNumberFormat.RFC3966);
			string extra = string.Empty;

			// isValid and numberType are spliced in unescaped as their .NET text, for example
			// "True" and "MOBILE". The three formatted strings are escaped, and extra is always
			// empty.
			string query = StringTable.Get(177039944) + isValid.ToString() + StringTable.Get(177039910) + numberType.ToString() + StringTable.Get(177039884) + EscapeSql(national) + StringTable.Get(177039894) + EscapeSql(international) + StringTable.Get(177040373) + EscapeSql(rfc) + StringTable.Get(177040322) + extra + StringTable.Get(177099270) + EscapeSql(id) + StringTable.Get(177155891);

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

			// Removes a table substring from the raw text before deserializing it into the model
			// type.
			json = json.Replace(StringTable.Get(177175598), string.Empty);

			try
			{
				string responseValue = JsonConvert.DeserializeObject<JsonParser1.Models.FindThatLeadTopItem>(json).ToString();

				if (responseValue.Length > 0)
				{
					// Only the first line of the model's ToString text is stored. A line equal to
					// a table string is stored as empty.
					string firstLine = responseValue.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)[0].Trim();

					if (firstLine == StringTable.Get(177040245))
					{
						firstLine = string.Empty;
					}

					string query = StringTable.Get(177040206) + EscapeSql(firstLine) + StringTable.Get(177040166) + EscapeSql(id) + StringTable.Get(177155891);

					ExecuteQuery(query);
				}
			}
			catch
			{
			}

			// The record is always marked 177149948 at the end, whether the update ran, was
			// skipped or threw.
			UpdateRecordStatus(id, StringTable.Get(177149948));
		}
	}

	internal void ParseCoordinates(string responseText, string id)
	{
		// An empty body or a marker string marks failure (177149948) and stops.
		if (responseText == string.Empty || responseText.Contains(StringTable.Get(177040139)))
		{
			UpdateRecordStatus(id, StringTable.Get(177149948));
			return;
		}

		// Success (177149940) is set before parsing. The catch below resets it to failure if
		// anything afterwards throws.
		UpdateRecordStatus(id, StringTable.Get(177149940));

		string recordId = string.Empty;

		using (var commandSQLite = new SqliteCommand(string.Concat(StringTable.Get(177040153), EscapeSql(id), StringTable.Get(177155891)), MainDbConnection))
		using (var DataReaderSQLite = commandSQLite.ExecuteReader())
		{
			while (DataReaderSQLite.Read())
			{
				recordId = DataReaderSQLite[StringTable.Get(177102363)].ToString();
			}
		}

		try
		{
			// The text is split on a table string. parts[0] feeds latitude and parts[1] feeds
			// longitude; fewer than two parts throws and is caught.
			string[] parts = responseText.Split(new string[] { StringTable.Get(177178407) }, StringSplitOptions.None);

			object[] args = new object[] { parts[0] };

			// Each part is passed as the only argument to the program from DynamicInvoker, and the
			// string result is cleaned. Decimal commas become points, so "12,5" becomes "12.5".
			string latitude = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", args);
			latitude = latitude.Replace(StringTable.Get(177092394), string.Empty).Trim();
			latitude = latitude.Replace(',', '.');

			args = new object[] { parts[1] };

			string longitude = (string)DynamicInvoker.GetMachine().Evaluate(DynamicInvoker.GetProgram(), "", args);
			longitude = longitude.Replace(StringTable.Get(177092394), string.Empty).Trim();
			longitude = longitude.Replace(',', '.');

			if (AppConfig.asi)
			{
				UnityEngine.Debug.Log(string.Concat(id, StringTable.Get(177160272), latitude, StringTable.Get(177160272), longitude));
			}

			// The same coordinate update, keyed by recordId rather than id, is run against both
			// stores.
			string query = string.Concat(StringTable.Get(177039603), EscapeSql(latitude), StringTable.Get(177039530), EscapeSql(longitude), StringTable.Get(177099270), EscapeSql(recordId), StringTable.Get(177155891));

			ExecuteQuery(query);

			query = string.Concat(StringTable.Get(177039603), EscapeSql(latitude), StringTable.Get(177039530), EscapeSql(longitude), StringTable.Get(177099270), EscapeSql(recordId), StringTable.Get(177155891));

			ExecuteSecondaryQuery(query);
		}
		catch
		{
			UpdateRecordStatus(id, StringTable.Get(177149948));
		}
	}

	/// <summary>
	/// Doubles single quotes so a value can sit inside a single-quoted SQL literal; for example,
	/// "O'Neil" becomes "O''Neil". A null value is returned as null, which string concatenation
	/// treats as empty text.
	/// </summary>
	private static string EscapeSql(string value)
	{
		if (value == null)
		{
			return null;
		}

		return value.Replace("'", "''");
	}
}
