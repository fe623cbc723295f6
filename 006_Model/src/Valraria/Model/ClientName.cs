using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;

namespace Valraria.Model
{
   /// <summary>
   /// Contains the client name of known types derviving from <see cref="ITypedExEntity"/>.
   /// </summary>
   public struct ClientName
   {
      /// <summary>
      /// The client name of <see cref="Company"/>.
      /// </summary>
      public const string Company = "Company";

      /// <summary>
      /// The client name of <see cref="Individual"/>.
      /// </summary>
      public const string Individual = "Individual";

      /// <summary>
      /// The client name of <see cref="Contact"/>.
      /// </summary>
      public const string Contact = "Contact";

      /// <summary>
      /// The client name of <see cref="AbEntry"/>.
      /// </summary>
      public const string AbEntry = "AbEntry";

      /// <summary>
      /// The client name of <see cref="Lead"/>.
      /// </summary>
      public const string Lead = "Lead";

      /// <summary>
      /// The client name of <see cref="Opportunity"/>.
      /// </summary>
      public const string Opportunity = "Opportunity";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.Campaign"/>.
      /// </summary>
      public const string Campaign = "Campaign";

      /// <summary>
      /// The client name of <see cref="Case"/>.
      /// </summary>
      public const string Case = "Case";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.Process"/>.
      /// </summary>
      public const string Process = "Process";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.ProcessStage"/>.
      /// </summary>
      public const string ProcessStage = "ProcessStage";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.CurrencyExchange"/>.
      /// </summary>
      public const string CurrencyExchange = "CurrencyExchange";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.AddOnDetail"/>.
      /// </summary>
      public const string AddOnDetail = "AddOnDetail";

      /// <summary>
      /// The client name of <see cref="Valraria.Model.PhoneLog"/>.
      /// </summary>
      public const string PhoneLog = "PhoneLog";

      /// <summary>
      /// Determines the array of client names from its <see cref="ClientType"/>.
      /// </summary>
      /// <param name="clientType">The client type.</param>
      /// <returns>The array of client names.</returns>
      public static string[] ClientType2ClientName(int clientType)
      {
         // The int is cast bit for bit; bits with no matching name are ignored.
         return ClientType2ClientName((ClientType)clientType);
      }

      /// <summary>
      /// Determines whether the client name matches any of a set of given client types.
      /// </summary>
      /// <param name="cname">The client name or table name.</param>
      /// <param name="ctype">A group of client types.</param>
      /// <returns>True if one of the given client types matches the client name.</returns>
      public static bool IsClientName(string cname, ClientType ctype)
      {
         // Company is tested as bit 1, the same literal bit that ClientType2ClientName uses.
         if (ModelHelpers.SysString.Equals("Company", cname) && ((int)ctype & 1) != 0) return true;
         if (ModelHelpers.SysString.Equals("Individual", cname) && (ctype & ClientType.Individual) != 0) return true;
         if (ModelHelpers.SysString.Equals("Contact", cname) && (ctype & ClientType.Contact) != 0) return true;
         if (ModelHelpers.SysString.Equals("AbEntry", cname) && (ctype & ClientType.AbEntry) != 0) return true;
         if (ModelHelpers.SysString.Equals("Opportunity", cname) && (ctype & ClientType.Opportunity) != 0) return true;
         if (ModelHelpers.SysString.Equals("Campaign", cname) && (ctype & ClientType.Campaign) != 0) return true;
         if (ModelHelpers.SysString.Equals("Case", cname) && (ctype & ClientType.Case) != 0) return true;
         if (ModelHelpers.SysString.Equals("Lead", cname) && (ctype & ClientType.Lead) != 0) return true;
         if (ModelHelpers.SysString.Equals("AddOnDetail", cname) && (ctype & ClientType.AddOnDetail) != 0) return true;
         // PhoneLog matches the ClientName.PhoneLog constant.
         // Process and ProcessStage have no check, so they always give false.
         if (ModelHelpers.SysString.Equals("PhoneLog", cname) && (ctype & ClientType.PhoneLog) != 0) return true;
         if (ModelHelpers.SysString.Equals("CurrencyExchange", cname) && (ctype & ClientType.CurrencyExchange) != 0) return true;

         return false;
      }

      /// <summary>
      /// Determines the array of client names from its <see cref="ClientType"/>.
      /// </summary>
      /// <param name="clientType">The client type.</param>
      /// <returns>The array of client names.</returns>
      public static string[] ClientType2ClientName(ClientType clientType)
      {
         // Names follow a fixed order. Bits for AbEntry, AddOnDetail and PhoneLog add no name; for
         // example, Contact|Case gives {"Contact","Case"}.
         List<string> result = new List<string>(8);
         if (((int)clientType & 1) != 0) result.Add("Company");
         if (((int)clientType & 2) != 0) result.Add("Individual");
         if ((clientType & ClientType.Contact) != 0) result.Add("Contact");
         if ((clientType & ClientType.Lead) != 0) result.Add("Lead");
         if ((clientType & ClientType.Opportunity) != 0) result.Add("Opportunity");
         if ((clientType & ClientType.Campaign) != 0) result.Add("Campaign");
         if ((clientType & ClientType.Case) != 0) result.Add("Case");
         if ((clientType & ClientType.Process) != 0) result.Add("Process");
         if ((clientType & ClientType.ProcessStage) != 0) result.Add("ProcessStage");
         if ((clientType & ClientType.CurrencyExchange) != 0) result.Add("CurrencyExchange");

         return result.ToArray();
      }

      /// <summary>
      /// Determins the <see cref="ClientType"/> from the client names of its implemented classes.
      /// </summary>
      /// <param name="cnames">The client names.</param>
      /// <returns>The client type.</returns>
      public static ClientType ClientName2ClientType(IEnumerable<string> cnames)
      {
         int result = 0;
         // A null sequence gives 0 (no flags); a name that is not known adds nothing.
         if (cnames != null)
            foreach (var cname in cnames)
               result |= ClientName2ClientType(cname);
         return (ClientType)result;
      }

      /// <summary>
      /// Determins the numeric <see cref="ClientType"/> from the client name of its implemented class.
      /// </summary>
      /// <param name="cname">The client name.</param>
      /// <returns>The client type.</returns>
      public static int ClientName2ClientType(string cname)
      {
         if (ModelHelpers.SysString.Equals(ClientName.Company, cname))
            return (int)ClientType.Company;
         if (ModelHelpers.SysString.Equals(ClientName.Individual, cname))
            return (int)ClientType.Individual;
         if (ModelHelpers.SysString.Equals(ClientName.Contact, cname))
            return (int)ClientType.Contact;
         if (ModelHelpers.SysString.Equals(ClientName.AbEntry, cname))
            return (int)ClientType.AbEntry;
         if (ModelHelpers.SysString.Equals(ClientName.Lead, cname))
            return (int)ClientType.Lead;
         if (ModelHelpers.SysString.Equals(ClientName.Opportunity, cname))
            return (int)ClientType.Opportunity;
         if (ModelHelpers.SysString.Equals(ClientName.Campaign, cname))
            return (int)ClientType.Campaign;
         if (ModelHelpers.SysString.Equals(ClientName.Case, cname))
            return (int)ClientType.Case;
         if (ModelHelpers.SysString.Equals(ClientName.CurrencyExchange, cname))
            return (int)ClientType.CurrencyExchange;
         // Process, ProcessStage, AddOnDetail and PhoneLog are not mapped here and give 0, like a
         // name that is not known.
         return 0;
      }
   }
}
