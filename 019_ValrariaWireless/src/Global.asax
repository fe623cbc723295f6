<%@ Application Language="C#" Inherits="Valraria.Wireless.Global" %>
