/*
 * Converts Solsavan text lines into the XML of form 0409125 and converts that XML back into
 * Solsavan forms. ConvertToXmlLine parses the input through GetSolsavanStrings, builds the
 * document in the shared xml field and chooses the new or old row layout by solsavan code and
 * report date. makeSolsavanForm later reads xml back and fills rep. It relies on xml already being
 * loaded or built, and on the lns field, which it may widen for later calls.
 */
using System;
using System.Linq;
using System.Xml;

namespace CnvSolsavanXml
{
	internal class KcCnvKVD : KcConverter
	{
		/// <summary>
		/// Row numbers of the older layout read back by makeSolsavanForm; the final "15" is left
		/// out of the main loop there and handled as a separate form.
		/// </summary>
		public string[] lns =
					   {"1", "1.1", "2", "3", "3.1", "4", "4.1", "5", "5.1", "6", "6.1", "7", "8", "9", "9.1", "10", "11", "12", "13", "14", "15"};

		/// <summary>
		/// The ten term-bucket attribute names; their order maps comma field i+1 of a source row to
		/// flds[i].
		/// </summary>
		public string[] flds = {"ДоВостр1Д", "До5Д", "До10Д", "До20Д", "До30Д", "До90Д", "До180Д", "До270Д", "До1Г", "Свыше1Г"};

		/// <summary>
		/// Errors go into serr and are raised as one exception only after the try block, so a
		/// failure in any builder step stops the output.
		/// </summary>
		public override void ConvertToXmlLine(string[] @inl, out string[] @outl)
		{
			serr = "";

			var retl = new string[] { "" };
			retl[0] = "";
			// outl holds a single empty string until the XML is saved successfully.
			outl = retl;
			GetSolsavanStrings(@inl[0]);

			try
			{
				xml = new XmlDocument();
				createRoot("Ф0409125", "urn:cbr-ru:rep0409125:v1.0.4.5");

				servRekvLine();

				XmlElement w_root = xml.DocumentElement;
				w_root.SetAttribute("ВидОЭС", "Отчетность КО");
				w_root.SetAttribute("КодФормы", "0409125");
				w_root.SetAttribute("ОКУД", "0409125");
				if (PrgPubl.CurrentSolsavanCode == "KOK")
				{
					w_root.SetAttribute("Периодичность", "нерегулярная");
				}
				else
				{
					// getPRP returns the first field of the NF1255 form: "1" gives monthly, "2"
					// quarterly, "3" semi-annual; any other value, including "", leaves the
					// periodicity attribute unset.
					var prp = getPRP();
					if (prp == "2")
					{
						w_root.SetAttribute("Периодичность", "квартальная");
					}
					else if (prp == "1")
					{
						w_root.SetAttribute("Периодичность", "месячная");
					}
					else if (prp == "3")
					{
						w_root.SetAttribute("Периодичность", "полугодовая");
					}
				}
				w_root.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

				// KOK and KVD use different cut-off dates for the extended row list; for any other
				// code no Данные125 section is written.
				if (PrgPubl.CurrentSolsavanCode == "KOK")
				{
					if (PrgPubl.CurrentRepDate >= new DateTime(2019, 2, 1))
					{
						makeData125Line_new();
					}
					else
					{
						makeData125Line();
					}
				}
				else if (PrgPubl.CurrentSolsavanCode == "KVD")
				{
					if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 2))
					{
						makeData125Line_new();
					}
					else
					{
						makeData125Line();
					}
				}
				makePoyasnLine();
				makeProtLine();
				makeXmlInfPCLine();
			}
			catch (Exception e)
			{
				serr += "\n" + e.Message;
			}
			// Collected messages are joined with newlines into one exception, so nothing is saved
			// or returned on failure.
			if (serr != "")
				throw new Exception(serr);
			retl[0] = SaveXmlToLine();
			// The namespace declaration is stripped from the saved text after serialization.
			retl[0] = removeXmlnsLine(retl[0]);
			outl = retl;
			outErrorProtLine("Ф125");
		}

		public override void makeSolsavanForm()
		{
			// Extended row list matching makeData125Line_new. Assigning it to this.lns changes the
			// field for later calls on this instance too.
			var lns = new string[]
					  {
						  "1", "1.1", "2", "3", "3.1", "4", "4.1", "5", "5.1", "6", "6.1", "7", "8", "8.1", "9", "9.1", "9.2",
						  "9.2.1", "10", "10.1", "11", "11.1", "12", "13", "14", "15"
					  };
			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				if (PrgPubl.CurrentRepDate >= new DateTime(2019, 2, 1))
				{
					this.lns = lns;
				}
			}
			else if (PrgPubl.CurrentSolsavanCode == "KVD")
			{
				if (PrgPubl.CurrentRepDate >= new DateTime(2019, 1, 2))
				{
					this.lns = lns;
				}
			}
			try
			{
				string F125FormName;
				if (PrgPubl.CurrentSolsavanCode == "KOK")
				{
					F125FormName = "F125D";
				}
				else
				{
					F125FormName = "F125C";
				}
				var form = new SolsavanForm(F125FormName);
				// With no Данные125 element the method returns without adding any form, even the
				// FTX explanation.
				var lists = xml.GetElementsByTagName("Данные125");
				if (lists == null || lists.Count <= 0)
					return;
				var nm = lists[0]["АктивПассив"];
				if (nm != null)
				{
					// Stops one short of the end so the last entry, "15", is skipped here; old
					// list gives 20 rows, new list 25.
					for (var i = 0; i < this.lns.Length-1; i++)
					{
						var lineNo = this.lns[i];
						XmlNode nodefind = null;
						for (var j = 0; j < nm.ChildNodes.Count; j++)
						{
							var xn = nm.ChildNodes[j];
							var nom = xn.Attributes["НомерСтроки"].Value;
							if (lineNo != nom)
								continue;
							nodefind = xn;
							break;
						}
						// A "-" separator line with ten empty values is placed before rows 1, 8
						// and 14.
						if (lineNo == "1" || lineNo == "8" || lineNo == "14")
						{
							var ln = new SolsavanLine("-");
							for (var kk = 0; kk < 10; kk++)
							{
								ln.Add("");
							}
							form.addLine(ln);
						}

						var line = new SolsavanLine(lineNo);
						// A row missing from the XML still produces a line, with each of the ten
						// values passed through nvl0 from an empty string.
						if (nodefind == null)
						{
							foreach (var t in flds)
							{
								line.Add(nvl0(""));
							}
						}
						else
						{
							foreach (var t in flds)
							{
								line.Add(nvl0(nvl(nodefind.Attributes[t])));
							}
						}
						form.addLine(line);
					}

					rep.AddForm(form);

					// Row 15 is searched separately because it belongs to the "/2" form and is
					// formatted with nvl00 rather than nvl0.
					XmlNode nodefind15 = null;
					for (var j = 0; j < nm.ChildNodes.Count; j++)
					{
						var xn = nm.ChildNodes[j];
						var nom = xn.Attributes["НомерСтроки"].Value;
						if ("15" != nom)
							continue;
						nodefind15 = xn;
						break;
					}

					if (PrgPubl.CurrentSolsavanCode == "KOK")
					{
						F125FormName = "F125D/2";
					}
					else
					{
						F125FormName = "F125C/2";
					}
					var f125_2_1 = new SolsavanForm(F125FormName);
					var line1 = new SolsavanLine("15");
					if (nodefind15 == null)
					{
						foreach (var t in flds)
						{
							line1.Add(nvl00(""));
						}
					}
					else
					{
						foreach (var t in flds)
						{
							line1.Add(nvl00(nvl(nodefind15.Attributes[t])));
						}
					}
					f125_2_1.addLine(line1);
					rep.AddForm(f125_2_1);
				}

				// make_NF1255 reads period as it stands now; the assignment below only affects
				// what follows.
				make_NF1255();
				var pl = xml.GetElementsByTagName("Пояснение");
				if (pl.Count > 0)
				{
					var form1 = new SolsavanForm("FTX");
					// The explanation text goes into the FTX form with every "***" marker removed.
					form1.addLine(new SolsavanLine(pl[0].InnerText.Replace("***", "")));
					rep.AddForm(form1);
				}
				period = "месячная";
			}
			catch (Exception e)
			{
				throw new Exception("Ошибка формирования отчета Solsavan : \n" + e.Message);
			}
		}

		void makeProtLine()
		{
 			makeXmlProtocolLine();
		}
		/// <summary>
		/// Scans from the start of F125C/F125D until isEndForm, turning each recognised row into a
		/// Строка element; rows whose first field is not in the list are ignored.
		/// </summary>
		private void makeData125Line_new()
		{
			var w_root = xml.DocumentElement;
			var xncol = xml.CreateElement("Данные125");
			xncol.SetAttribute("Ид", "1");
			w_root.AppendChild(xncol);
			var xnncol = xml.CreateElement("АктивПассив");
			xncol.AppendChild(xnncol);
			string F125FormName;
			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D";
			}
			else
			{
				F125FormName = "F125C";
			}
			for (var i1 = seekFormLine(F125FormName); i1 < SolsavanStrings.Length; i1++)
			{
				string stv;
				try
				{
					stv = SolsavanStrings[i1];
				}
				catch
				{
					stv = "";
				}
				if (isEndForm(stv))
					break;
				// Field 0 is the row number; for "3.1,100,200,…" the element gets
				// НомерСтроки="3.1", ДоВостр1Д="100", До5Д="200".
				var numst = getFieldComma(stv, 0);
				switch (numst)
				{
					case "1":
					case "1.1":
					case "2":
					case "3":
					case "3.1":
					case "4":
					case "4.1":
					case "5":
					case "5.1":
					case "6":
					case "6.1":
					case "7":
					case "8":
					case "8.1":
					case "9":
					case "9.1":
					case "9.2":
					case "9.2.1":
					case "10":
					case "10.1":
					case "11":
					case "11.1":
					case "12":
					case "13":
					case "14":
						var xntsn = xml.CreateElement("Строка");
						xntsn.SetAttribute("НомерСтроки", numst);
						xnncol.AppendChild(xntsn);
						for (var i2 = 0; i2 < flds.Length; i2++)
						{
							xntsn.SetAttribute(flds[i2], getFieldComma(stv, i2 + 1));
						}
						break;
				}
			}

			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D/2";
			}
			else
			{
				F125FormName = "F125C/2";
			}
			// Row 15 comes from the separate "/2" form but is appended to the same АктивПассив
			// element as the other rows.
			for (var i1 = seekFormLine(F125FormName); i1 < SolsavanStrings.Length; i1++)
			{
				string stv;
				try
				{
					stv = SolsavanStrings[i1];
				}
				catch
				{
					stv = "";
				}
				if (isEndForm(stv))
					break;
				var numst = getFieldComma(stv, 0);
				switch (numst)
				{
					case "15":
						var xntsn = xml.CreateElement("Строка");
						xntsn.SetAttribute("НомерСтроки", numst);
						xnncol.AppendChild(xntsn);
						for (var i2 = 0; i2 < flds.Length; i2++)
						{
							xntsn.SetAttribute(flds[i2], getFieldComma(stv, i2 + 1));
						}
						break;
				}
			}

			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D";
			}
			else
			{
				F125FormName = "F125C";
			}
			new SolsavanForm(F125FormName);
		}
		/// <summary>
		/// Same as makeData125Line_new but with the older row list, without 8.1, 9.2, 9.2.1, 10.1
		/// and 11.1.
		/// </summary>
		private void makeData125Line()
		{
			var w_root = xml.DocumentElement;
			var xncol = xml.CreateElement("Данные125");
			xncol.SetAttribute("Ид", "1");
			w_root.AppendChild(xncol);
			var xnncol = xml.CreateElement("АктивПассив");
			xncol.AppendChild(xnncol);
			string F125FormName;
			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D";
			}
			else
			{
				F125FormName = "F125C";
			}
			for (var i1 = seekFormLine(F125FormName); i1 < SolsavanStrings.Length; i1++)
			{
				string stv;
				try
				{
					stv = SolsavanStrings[i1];
				}
				catch
				{
					stv = "";
				}
				if (isEndForm(stv))
					break;
				var numst = getFieldComma(stv, 0);
				switch (numst)
				{
					case "1":
					case "1.1":
					case "2":
					case "3":
					case "3.1":
					case "4":
					case "4.1":
					case "5":
					case "5.1":
					case "6":
					case "6.1":
					case "7":
					case "8":
					case "9":
					case "9.1":
					case "10":
					case "11":
					case "12":
					case "13":
					case "14":
						var xntsn = xml.CreateElement("Строка");
						xntsn.SetAttribute("НомерСтроки", numst);
						xnncol.AppendChild(xntsn);
						for (var i2 = 0; i2 < flds.Length; i2++)
						{
							xntsn.SetAttribute(flds[i2], getFieldComma(stv, i2 + 1));
						}
						break;
				}
			}

			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D/2";
			}
			else
			{
				F125FormName = "F125C/2";
			}
			for (var i1 = seekFormLine(F125FormName); i1 < SolsavanStrings.Length; i1++)
			{
				string stv;
				try
				{
					stv = SolsavanStrings[i1];
				}
				catch
				{
					stv = "";
				}
				if (isEndForm(stv))
					break;
				var numst = getFieldComma(stv, 0);
				switch (numst)
				{
					case "15":
						var xntsn = xml.CreateElement("Строка");
						xntsn.SetAttribute("НомерСтроки", numst);
						xnncol.AppendChild(xntsn);
						for (var i2 = 0; i2 < flds.Length; i2++)
						{
							xntsn.SetAttribute(flds[i2], getFieldComma(stv, i2 + 1));
						}
						break;
				}
			}

			if (PrgPubl.CurrentSolsavanCode == "KOK")
			{
				F125FormName = "F125D";
			}
			else
			{
				F125FormName = "F125C";
			}
			new SolsavanForm(F125FormName);
		}

		/// <summary>
		/// Returns "" when the NF1255 form has no line.
		/// </summary>
		private string getPRP()
		{
			var psr = getFirstFormLine("NF1255");
			if (psr != null)
				return getFieldComma(psr, 0);
			return "";
		}
		/// <summary>
		/// Writes periodicity back as a code, the inverse of getPRP: "квартальная" gives "2",
		/// "полугодовая" gives "3", any other value gives "1". KOK reports get no NF1255 form.
		/// </summary>
		private void make_NF1255()
		{
			if (PrgPubl.CurrentSolsavanCode == "KOK")
				return;
			var form = new SolsavanForm("NF1255");
			var line = new SolsavanLine();
			if (period == "квартальная")
			{
				line.Add("2");
			}
			else if (period == "полугодовая")
			{
				line.Add("3");
			}
			else
			{
				line.Add("1");
			}
			form.addLine(line);
			rep.AddForm(form);
		}


	}
}
