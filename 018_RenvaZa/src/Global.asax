<%@ Application Language="C#" Inherits="RenvaZa.Global" %>
