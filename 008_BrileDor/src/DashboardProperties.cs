/*
 * Holds one dashboard's settings and its ordered list of key indicators, and converts them to and
 * from two stored forms. The first form is a text format split into '['-started sections; the
 * second is a set of attributes on an XML element. Text Read fills the fields from the section
 * containing SETTINGS and turns every other non-empty section into a KeyIndicatorProperties
 * appended to the list. Text Write emits SETTINGS first and then has each indicator append its own
 * section. The XML Read and Write cover only the settings fields. The delete methods keep the list
 * consistent with compound bar and pie indicators and remove search metrics through MaxDashboards.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.Globalization;

namespace BrileDor
{
	[Serializable]
	public class DashboardProperties
	{
		public string Dashboard_Name;
		public string Dashboard_ID;
		public string Dashboard_Description;
		public string Dashboard_OwnerID;
		public string Dashboard_OwnerFriendlyName;
		public string Dashboard_Private;
		public string UpdatePeriod;
		public string BackgroundColor;
		public string BackgroundImage;
		public string SizeMode;

		public bool Dashboard_System { get; set;}
		public string Dashboard_Version { get; set;}
		
		public bool AvailableForWireless;
		public string Owner;
		public string ReadAccess;
		public bool Modified;
		/// <summary>
		/// Keeps KeyIndicatorProperties in the order they were read or added, which is the order
		/// the index getters and text Write use; Reset replaces it with a new empty list.
		/// </summary>
		private ArrayList keyIndicatorPropertiesArray;
		/// <summary>
		/// Marker tokens that stand in for '=' and CRLF inside Name and Description values, so a
		/// value never adds a key separator or a line break in either stored form.
		/// </summary>
		private string szEqual = "[MXEQ]";
		private string szNewLine = "[MXNL]";
		/// <summary>
		/// Marker tokens for '[' and ']', used only by the text format, where a raw '[' in a value
		/// would start a new section on Read.
		/// </summary>
		private string squareLeftBracket = "_Max_DB_L_S_B_";
		private string squareRightBracket = "_Max_DB_R_S_B_";

		public DashboardProperties()
		{
			Reset();
		}
		/// <summary>
		/// Copies every scalar field and fills the new list with new KeyIndicatorProperties objects
		/// built from the source's, so adding or removing indicators in the copy does not change
		/// the source's list.
		/// </summary>
		public DashboardProperties(DashboardProperties dp)
		{
			// Reset must run first: it creates the empty list that the loop below adds to.
			Reset();

			Dashboard_Name = dp.Dashboard_Name;
			Dashboard_ID = dp.Dashboard_ID;
			Dashboard_Description = dp.Dashboard_Description;
			Dashboard_OwnerID = dp.Dashboard_OwnerID;
			Dashboard_OwnerFriendlyName = dp.Dashboard_OwnerFriendlyName;
			Dashboard_Private = dp.Dashboard_Private;
			UpdatePeriod = dp.UpdatePeriod;
			BackgroundColor = dp.BackgroundColor;
			BackgroundImage = dp.BackgroundImage;
			SizeMode = dp.SizeMode;
			AvailableForWireless = dp.AvailableForWireless;
			Owner = dp.Owner;
			ReadAccess = dp.ReadAccess;
			Modified = dp.Modified;
			Dashboard_System = dp.Dashboard_System;
			Dashboard_Version = dp.Dashboard_Version;

			int keyIndicators = dp.GetNumberOfKeyIndicators();
			for (int indicatorCount = 0; indicatorCount < keyIndicators; indicatorCount++)
			{
				KeyIndicatorProperties keyProperty =  new KeyIndicatorProperties(dp.GetKeyIndicatorByIndex(indicatorCount));
				keyIndicatorPropertiesArray.Add(keyProperty);
			}
		}

		/// <summary>
		/// Empty strings rather than null let the Replace chains in Write run on a fresh instance.
		/// The white default lets ColorTranslator.FromHtml in Write convert a colour that was never
		/// read.
		/// </summary>
		private void Reset()
		{
			Dashboard_Name = "";
			Dashboard_ID = "";
			Dashboard_Description = "";
			Dashboard_OwnerID = "";
			Dashboard_OwnerFriendlyName = "";
			Dashboard_Private = "";
			UpdatePeriod = "";
			BackgroundColor = "#FFFFFF";
			BackgroundImage = "";
			SizeMode = "";
			AvailableForWireless = false;
			Owner = "";
			ReadAccess = "";
			Modified = false;
			Dashboard_System = false;
			Dashboard_Version = "";

			keyIndicatorPropertiesArray = new ArrayList();
		}

		/// <summary>
		/// Does not reset first, so keys absent from the input keep their current values and
		/// indicator sections are appended to any existing list.
		/// </summary>
		public void Read(string KINFile)
		{
			// szEqual and szNewLine both begin with '[', so splitting on '[' would cut them apart;
			// they are swapped to brace forms for the split and restored per section. The bracket
			// markers contain no '[' and need no protection.
			string[] sSection = KINFile.Replace(szEqual, "{MXEQ}").Replace(szNewLine, "{MXNL}").Split('[');

			for (int i = 0; i < sSection.Length; i++)
			{
				string sLine = sSection[i].Replace("{MXEQ}", szEqual).Replace("{MXNL}", szNewLine);

				if (sLine.Length > 0)
				{
					// This is a substring test, so any section whose text includes SETTINGS is
					// parsed as settings rather than as an indicator.
					if (sLine.Contains("SETTINGS"))
					{
						char[] charSeparators = new char[] { '\r', '\n' };
						// Splitting on '\r' and '\n' separately turns each CRLF into an empty
						// entry between them; the length check below skips those.
						string[] sLineElem = sLine.Split(charSeparators);
						for (int k = 0; k < sLineElem.Length; k++)
						{
							if (sLineElem[k].Length > 0)
							{
								string sKey = "";
								string sValue ="";
								// Only lines with exactly one '=' are used. For example,
								// "Dashboard_Name=A=B" splits into three parts and is ignored,
								// which is why Write escapes '=' in Name and Description.
								string[] sKeyValue = sLineElem[k].Split('=');
								if (sKeyValue.Length == 2)
								{
									sKey = sKeyValue[0];
									sValue = sKeyValue[1];

									// An empty value leaves the field at its current value.
									if (!String.IsNullOrEmpty(sValue))
									{
										// Unknown keys fall through the switch and are ignored.
										switch(sKey)
										{
											case "Dashboard_Name":
												// Reverses Write's escaping: markers become '=',
												// CRLF, '[' and ']'.
												Dashboard_Name = sValue.Replace(szEqual, "=").Replace(szNewLine, "\r\n").Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]");
												break;
											case "Dashboard_ID":
												Dashboard_ID = sValue;
												break;
											case "Dashboard_Description":
												Dashboard_Description = sValue.Replace(szEqual, "=").Replace(szNewLine, "\r\n").Replace(squareLeftBracket, "[").Replace(squareRightBracket, "]");
												break;
											case "Dashboard_OwnerID":
												Dashboard_OwnerID = sValue;
												break;
											case "Dashboard_OwnerFriendlyName":
												Dashboard_OwnerFriendlyName = sValue;
												break;
											case "Dashboard_Private":
												Dashboard_Private = sValue;
												break;
											case "UpdatePeriod":
												UpdatePeriod = sValue;
												break;
											case "BackgroundColor":
												if (sValue.Length <= 0)
												{
													sValue = "#FFFFFF";
													BackgroundColor = ColorTranslator.FromHtml(sValue).Name;
												}
												else
												{
													// The stored value is a hex Win32 colour
													// (0x00BBGGRR). For example, "80FF" becomes 0x80FF,
													// then R=FF, G=80, B=00, giving "#FF8000". Text that
													// is not hex makes Int32.Parse throw.
													int iBackColor = Int32.Parse(sValue, System.Globalization.NumberStyles.HexNumber);
													BackgroundColor = ColorTranslator.ToHtml(ColorTranslator.FromWin32(iBackColor));
												}
												break;
											case "BackgroundImage":
												BackgroundImage = sValue;
												break;
											case "SizeMode":
												SizeMode = sValue;
												break;
											case "Owner":
												Owner = sValue;
												break;
											case "ReadAccess":
												ReadAccess = sValue;
												break;

											case "Dashboard_System":
												// The comparison ignores case, so "True" and "TRUE"
												// give true and anything else gives false.
												Dashboard_System = String.Compare(sValue, "true", true) == 0;
												break;

											case "Dashboard_Version":
												Dashboard_Version = sValue;
												break;
										}
									}
								}
							}
						}
					}
					else
					{
						// Its the key indicators info, so parse it accordingly
						KeyIndicatorProperties keyProperty = new KeyIndicatorProperties();
						// The section text arrives without its leading '[' because Split removed
						// it; KeyIndicatorProperties.Read parses the rest.
						keyProperty.Read(sLine);
						keyIndicatorPropertiesArray.Add(keyProperty);
					}
				}
			}
		}
		/// <summary>
		/// Overwrites the caller's string and rebuilds it as a SETTINGS section followed by the
		/// indicator sections, in the layout that text Read expects.
		/// </summary>
		public void Write(ref string KINFile)
		{
			KINFile = "";
			KINFile += "[SETTINGS]\r\n";
			// Brackets are escaped before '=' and CRLF because szEqual and szNewLine themselves
			// contain '[' and ']'; the reverse order would turn the new markers into bracket
			// markers.
			KINFile += "Dashboard_Name=" + Dashboard_Name.Replace("[", squareLeftBracket).Replace("]", squareRightBracket).Replace("=", szEqual).Replace("\r\n", szNewLine) + "\r\n";
			KINFile += "Dashboard_ID=" + Dashboard_ID + "\r\n";
			KINFile += "Dashboard_Description=" + Dashboard_Description.Replace("[", squareLeftBracket).Replace("]", squareRightBracket).Replace("=", szEqual).Replace("\r\n", szNewLine) + "\r\n";
			KINFile += "Dashboard_OwnerID=" + Dashboard_OwnerID + "\r\n";
			KINFile += "Dashboard_OwnerFriendlyName=" + Dashboard_OwnerFriendlyName + "\r\n";
			KINFile += "Dashboard_Private=" + Dashboard_Private + "\r\n";
			KINFile += "UpdatePeriod=" + UpdatePeriod + "\r\n";
			// Converts the HTML colour back to Win32 hex. For example, "#FF0000" becomes 0x0000FF
			// and is written as "FF", uppercase and without leading zeros, which Read's HexNumber
			// parse accepts.
			KINFile += "BackgroundColor=" + ColorTranslator.ToWin32(ColorTranslator.FromHtml(BackgroundColor)).ToString("X") + "\r\n";
			KINFile += "BackgroundImage=" + BackgroundImage + "\r\n";
			KINFile += "SizeMode=" + SizeMode + "\r\n";
			KINFile += "Owner=" + Owner + "\r\n";
			KINFile += "ReadAccess=" + ReadAccess + "\r\n";
			KINFile += "Dashboard_System=" + (Dashboard_System ? "true" : "false") + "\r\n";
			KINFile += "Dashboard_Version=" + Dashboard_Version + "\r\n";
			// Each indicator appends its own section to the same string through the ref parameter.
			for (int i = 0; i <keyIndicatorPropertiesArray.Count; i++)
			{
				((KeyIndicatorProperties)keyIndicatorPropertiesArray[i]).Write(ref KINFile);
			}
		}

        #region DashboardProperties (XML)

        /// <summary>
        /// Every property is stored as an attribute on the single dashboard element rather than as
        /// a child element.
        /// </summary>
        internal static void WritePropertyElement(XmlElement xmlElem, string propName, string propValue)
        {
            xmlElem.SetAttribute(propName, propValue);
        }

        internal static string ReadPropertyElement(XmlElement xmlElem, string propName)
        {
            return ReadPropertyElement(xmlElem, propName, null);
        }

        /// <summary>
        /// XmlElement.GetAttribute returns an empty string for a missing attribute. With a null
        /// default the result is therefore "" rather than null, which keeps the Replace calls in
        /// XML Read from failing.
        /// </summary>
        internal static string ReadPropertyElement(XmlElement xmlElem, string propName, string defaultVal)
        {
            string result = xmlElem.GetAttribute(propName);
            if (defaultVal != null && string.IsNullOrEmpty(result))
            {
                result = defaultVal;
            }

            return result;
        }

        /// <summary>
        /// A missing or empty attribute gives the default. Other text goes to short.Parse, which
        /// throws on non-numeric or out-of-range input; the int, long and double overloads below
        /// follow the same rule.
        /// </summary>
        internal static short ReadPropertyElement(XmlElement xmlElem, string propName, short defaultVal)
        {
            string strValue = xmlElem.GetAttribute(propName);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultVal;
            }

            return short.Parse(strValue);
        }

        internal static int ReadPropertyElement(XmlElement xmlElem, string propName, int defaultVal)
        {
            string strValue = xmlElem.GetAttribute(propName);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultVal;
            }

            return int.Parse(strValue);
        }

        internal static long ReadPropertyElement(XmlElement xmlElem, string propName, long defaultVal)
        {
            string strValue = xmlElem.GetAttribute(propName);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultVal;
            }

            return long.Parse(strValue);
        }

        internal static double ReadPropertyElement(XmlElement xmlElem, string propName, double defaultVal)
        {
            string strValue = xmlElem.GetAttribute(propName);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultVal;
            }

            // double.Parse uses the current culture, so the decimal separator it expects depends
            // on the machine's settings.
            return double.Parse(strValue);
        }

        internal static bool ReadPropertyElement(XmlElement xmlElem, string propName, bool defaultVal)
        {
            string strValue = xmlElem.GetAttribute(propName);
            if (string.IsNullOrEmpty(strValue))
            {
                return defaultVal;
            }

            // Only "1" reads as true, so "true" reads as false here.
            return (strValue == "1");
        }

        /// <summary>
        /// Parses the attribute as a hex Win32 colour and returns it in HTML form. With the
        /// 0xFFFFFF default, a missing attribute yields "#FFFFFF".
        /// </summary>
        internal static string ReadColorPropertyElement(XmlElement xmlElem, string propName, int defaultVal)
        {
            int result = defaultVal;
            string strValue = xmlElem.GetAttribute(propName);
            if (!string.IsNullOrEmpty(strValue))
            {
                result = int.Parse(strValue, System.Globalization.NumberStyles.HexNumber);
            }

            return ColorTranslator.ToHtml(ColorTranslator.FromWin32(result));
        }

        /// <summary>
        /// Fills only the settings fields; key indicators are not read from the element. Brackets
        /// are not unescaped because attributes are not split on '['.
        /// </summary>
        public void Read(XmlElement xmlDbElem)
        {
            Dashboard_ID = xmlDbElem.GetAttribute("Dashboard_ID");
            Dashboard_Name = ReadPropertyElement(xmlDbElem, "Dashboard_Name").Replace(szEqual, "=").Replace(szNewLine, "\r\n");
            Dashboard_Description = ReadPropertyElement(xmlDbElem, "Dashboard_Description").Replace(szEqual, "=").Replace(szNewLine, "\r\n");
            Dashboard_OwnerID = ReadPropertyElement(xmlDbElem, "Dashboard_OwnerID");
            Dashboard_OwnerFriendlyName = ReadPropertyElement(xmlDbElem, "Dashboard_OwnerFriendlyName");
            Dashboard_Private = ReadPropertyElement(xmlDbElem, "Dashboard_Private");
            UpdatePeriod = ReadPropertyElement(xmlDbElem, "UpdatePeriod");

            BackgroundColor = ReadColorPropertyElement(xmlDbElem, "BackgroundColor", 0xFFFFFF);

            BackgroundImage = ReadPropertyElement(xmlDbElem, "BackgroundImage");
            SizeMode = ReadPropertyElement(xmlDbElem, "SizeMode");
            Owner = ReadPropertyElement(xmlDbElem, "Owner");
            ReadAccess = ReadPropertyElement(xmlDbElem, "ReadAccess");

            // XML Write stores "true" or "false", which the bool overload reads as false. The
            // second test accepts "true" in any case, while the first still accepts "1".
            Dashboard_System = ReadPropertyElement(xmlDbElem, "Dashboard_System", false)
                || String.Compare(ReadPropertyElement(xmlDbElem, "Dashboard_System"), "true", true) == 0;
            Dashboard_Version = ReadPropertyElement(xmlDbElem, "Dashboard_Version");
        }

        /// <summary>
        /// Mirrors XML Read: Name and Description get the '=' and CRLF markers, but not the bracket
        /// markers.
        /// </summary>
        public void Write(XmlElement xmlDbElem)
        {
            xmlDbElem.SetAttribute("Dashboard_ID", Dashboard_ID);
            WritePropertyElement(xmlDbElem, "Dashboard_Name", Dashboard_Name.Replace("=", szEqual).Replace("\r\n", szNewLine));
            WritePropertyElement(xmlDbElem, "Dashboard_Description", Dashboard_Description.Replace("=", szEqual).Replace("\r\n", szNewLine));
            WritePropertyElement(xmlDbElem, "Dashboard_OwnerID", Dashboard_OwnerID);
            WritePropertyElement(xmlDbElem, "Dashboard_OwnerFriendlyName", Dashboard_OwnerFriendlyName);
            WritePropertyElement(xmlDbElem, "Dashboard_Private", Dashboard_Private);
            WritePropertyElement(xmlDbElem, "UpdatePeriod", UpdatePeriod);

            // Uses the same HTML-to-Win32 hex conversion as text Write, so both forms store the
            // colour identically.
            WritePropertyElement(xmlDbElem, "BackgroundColor", ColorTranslator.ToWin32(ColorTranslator.FromHtml(BackgroundColor)).ToString("X"));

            WritePropertyElement(xmlDbElem, "BackgroundImage", BackgroundImage);
            WritePropertyElement(xmlDbElem, "SizeMode", SizeMode);
            WritePropertyElement(xmlDbElem, "Owner", Owner);
            WritePropertyElement(xmlDbElem, "ReadAccess", ReadAccess);

            WritePropertyElement(xmlDbElem, "Dashboard_System", Dashboard_System ? "true" : "false");
            WritePropertyElement(xmlDbElem, "Dashboard_Version", Dashboard_Version);
        }
        #endregion

        public int GetNumberOfKeyIndicators()
		{
			return keyIndicatorPropertiesArray.Count;
		}

		public void AddKeyIndicator(KeyIndicatorProperties indicator)
		{
			keyIndicatorPropertiesArray.Add(indicator);
		}

		public KeyIndicatorProperties GetKeyIndicatorByIndex(int index)
		{
			// The cast assumes only KeyIndicatorProperties are in the list; an index outside
			// 0..Count-1 throws ArgumentOutOfRangeException.
			return (KeyIndicatorProperties)keyIndicatorPropertiesArray[index];
		}
		/// <summary>
		/// Linear search that returns the first indicator with a matching ID, or null when none
		/// matches.
		/// </summary>
		public KeyIndicatorProperties GetKeyIndicatorByID(string id)
		{
			foreach(KeyIndicatorProperties key in keyIndicatorPropertiesArray)
			{
				if (key.IndicatorID == id)
					return key;
			}
			return null;
		}
		/// <summary>
		/// Replaces the first entry whose ID matches; if none matches, the list is left unchanged
		/// and nothing is added.
		/// </summary>
		public void UpdateKeyIndicator(KeyIndicatorProperties indicator)
		{
			for (int i = 0; i < keyIndicatorPropertiesArray.Count; i++)
			{
				if (((KeyIndicatorProperties)keyIndicatorPropertiesArray[i]).IndicatorID == indicator.IndicatorID)
				{
					keyIndicatorPropertiesArray[i] = indicator;
					break;
				}
			}
		}

		/// <summary>
		/// Iterates over copies because DeleteKeyIndicator removes entries from the live list, and
		/// changing an ArrayList during foreach throws. The ID check skips indicators already
		/// removed as members of an earlier compound.
		/// </summary>
		public void DeleteAllKeyIndicators(MaxDashboards DsbG, string sDB, string sUID, string loginString, int dashboardPageType)
		{
			ArrayList deleteArray = new ArrayList();
			foreach(KeyIndicatorProperties indicator in keyIndicatorPropertiesArray)
			{
				KeyIndicatorProperties keyProperty = new KeyIndicatorProperties(indicator);
				deleteArray.Add(keyProperty);
			}
			foreach(KeyIndicatorProperties indicator in deleteArray)
            {
				if (GetKeyIndicatorByID(indicator.IndicatorID) != null)
					DeleteKeyIndicator(DsbG, sDB, sUID, loginString, dashboardPageType, indicator.IndicatorID);
			}
		}

		public void DeleteKeyIndicator(MaxDashboards DsbG, string sDB, string sUID, string loginString, int dashboardPageType, string indicatorID)
        {
			KeyIndicatorProperties property = GetKeyIndicatorByID(indicatorID);
			// Bar and pie charts are the compound indicators whose CompoundIndicators field
			// lists member IDs separated by ';'. GetKeyIndicatorByID returns null for an unknown
			// ID, and this dereference then throws.
			if (property.IndicatorDisplayType == (int)KeyIndicatorProperties.IndicatorType.BarChart || property.IndicatorDisplayType == (int)KeyIndicatorProperties.IndicatorType.PieChart)
			{
				// Empty entries, such as the one after a trailing ';', are skipped below.
				string [] keyIDs = property.CompoundIndicators.Split(';');
				ArrayList childMetricArray = new ArrayList();
				for (int i = 0; i < keyIDs.Length; i++)
				{
					if (keyIDs[i] != "")
					{
                        // Each member ID is added and then removed again if its indicator exists
                        // and is visible. For example, "A;B;" with A visible and B hidden leaves
                        // only B, so visible members survive the compound.
                        string strMetricId = keyIDs[i];
						childMetricArray.Add(strMetricId);
                        KeyIndicatorProperties keyProperty = GetKeyIndicatorByID(strMetricId);
						if (keyProperty != null && keyProperty.IndicatorVisible)
						{
							childMetricArray.Remove(strMetricId);
						}
					}
				}
                // For the remaining members, ArrayList.Remove does nothing when the indicator is
                // absent; the metric is deleted only when it is a search metric.
                foreach (string strChildMetricId in childMetricArray)
                {
					// Removing the key indicator, 
					KeyIndicatorProperties tempKeyIndicatorProperty = GetKeyIndicatorByID(strChildMetricId);
					keyIndicatorPropertiesArray.Remove(tempKeyIndicatorProperty);
					// then delete the associated metric for this key indicator 
					MetricProperties metric = DsbG.GetMetric(dashboardPageType, sDB, sUID, loginString, strChildMetricId);
					if (metric != null && metric.IsSearchMetric)
					{
						DsbG.DeleteMetric(dashboardPageType, sDB, sUID, loginString, this.Dashboard_ID, metric.MetricID);
					}
				}
				// Remove the compound indicator as well  
				keyIndicatorPropertiesArray.Remove(property);
			}
			else
			{
				// found stays true only when no bar or pie indicator lists this ID among its
				// members. The break leaves only the inner loop; the scan of the list continues.
				bool found = true;
				foreach(KeyIndicatorProperties key in keyIndicatorPropertiesArray)
				{
					if (key.IndicatorDisplayType == (int)KeyIndicatorProperties.IndicatorType.BarChart || key.IndicatorDisplayType == (int)KeyIndicatorProperties.IndicatorType.PieChart)
					{
						string [] keyIDs = key.CompoundIndicators.Split(';');
						for (int i = 0; i < keyIDs.Length; i++)
						{
							if (keyIDs[i] == indicatorID)
							{
								found = false;
								break;
							}
						}
						
					}
				}
				// An unreferenced indicator is removed together with its search metric. One still
				// listed by a compound is kept but hidden, so the compound can still draw it.
				if(found)
				{
					keyIndicatorPropertiesArray.Remove(property);
					// If it is a search metric, then delete the associated metric for this key indicator 
					MetricProperties metric = DsbG.GetMetric(dashboardPageType, sDB, sUID, loginString, property.IndicatorID);
					if (metric != null && metric.IsSearchMetric) 
					{
						DsbG.DeleteMetric(dashboardPageType, sDB, sUID, loginString, this.Dashboard_ID, metric.MetricID);
					}
				}
				else
				{
					//Its visibility is set to false
					property.IndicatorVisible = false;
					// Writes the hidden indicator back under its own ID through
					// UpdateKeyIndicator.
					UpdateKeyIndicator(property);
				}
			}
				
		}
	}
}
