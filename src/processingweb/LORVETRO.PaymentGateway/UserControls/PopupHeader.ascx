<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PopupHeader.ascx.cs" Inherits="UserControls_PopupHeader" %>
<div>LORVETRO Payment Gateway</div>
