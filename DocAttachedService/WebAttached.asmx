<%@ WebService Language="C#" CodeBehind="WebAttached.asmx.cs" Class="DocAttachedService.WebAttached" %>
