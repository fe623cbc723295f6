<%@ Application Inherits="Campaigns.Global" Language="C#" %>
