<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PGNavigator.ascx.cs" Inherits="UserControls_PGNavigator" %>
<div>Payment</div>
