<%@ WebService Language="C#" Class="RenvaZa.Service.AuthenticationService, RenvaZa" %>
