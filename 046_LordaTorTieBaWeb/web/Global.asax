<%@ Application Language="C#" Inherits="LordaTor.WebUtility.Global" %>
