<%@ Page Language="C#" %>
An error occurred while processing your payment request.
