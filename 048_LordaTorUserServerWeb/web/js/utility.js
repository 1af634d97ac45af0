/* 公用脚本：对话框与确认跳转 */
function ShowUrlDialog(title, url) { window.open(url, "_blank"); }
function ShowMessageDialog(title, message) { alert(message); }
function UrlActionConfirm(title, url) { if (confirm("确定要" + title + "吗?")) { location.href = url; } }
