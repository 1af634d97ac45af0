/* 公用脚本：对话框、确认与跳转 */
function $(id) { return document.getElementById(id); }
function ShowUrlDialog(title, url) { window.open(url, "_blank"); }
function ShowMessageDialog(title, message) { alert(message); }
function UrlActionConfirm(title, url) { if (confirm("确定要" + title + "吗?")) { location.href = url; } }
function Go(url) { location.href = url; }
