<%@ Control Language="C#" Inherits="Wireless.UserControls.Overlay" %>
<div id="overlay" class="overlay" style="display:none"></div>
