// 后台页面共用的脚本：取元素、对话框、确认/退稿原因、全选、Ajax 请求、框架折叠。
function $(id) { return typeof id == "string" ? document.getElementById(id) : id; }
if (!String.prototype.trim) { String.prototype.trim = function () { return this.replace(/^\s+|\s+$/g, ""); }; }
function ShowMessageDialog(title, message) {
    var div = document.createElement("div");
    div.className = "messagedialog";
    div.innerHTML = "<b>" + title + "</b><br/>" + message + "<br/><button type=\"button\" onclick=\"this.parentNode.parentNode.removeChild(this.parentNode)\">确定</button>";
    (document.body || document.documentElement).appendChild(div);
}
function UrlActionConfirm(text, url) { if (confirm("确定要" + text + "吗?")) { window.location = url; } return false; }
function UrlActionPrompt(text, url) {
    var value = prompt(text, "");
    if (value != null) { window.location = url + "&promptdata=" + encodeURIComponent(value); }
    return false;
}
function FormActionConfirm(text, formName) {
    var form = document.forms[formName || "list"];
    if (confirm("确定要" + text + "吗?")) { form.submit(); }
    return false;
}
function FormActionPrompt(text, value, formName) {
    var form = document.forms[formName || "list"];
    value = prompt(text, value || "");
    if (value != null) { form.action += "&promptdata=" + encodeURIComponent(value); form.submit(); }
    return false;
}
function SelectAll(obj, name) {
    var items = document.getElementsByName(name);
    for (var i = 0; i < items.length; i++) { if (!items[i].disabled) { items[i].checked = obj.checked; } }
}
function ListRemove(obj) {
    while (obj && obj.tagName != "TR") { obj = obj.parentNode; }
    if (obj) { obj.parentNode.removeChild(obj); }
}
// url 相对当前页；data 非空时以 POST 提交；onSuccess(responseText)，onError(status)。
function AjaxRequest(url, data, onSuccess, onError) {
    var request = new XMLHttpRequest();
    request.open(data ? "POST" : "GET", url, true);
    if (data) { request.setRequestHeader("Content-Type", "application/x-www-form-urlencoded"); }
    request.onreadystatechange = function () {
        if (request.readyState != 4) { return; }
        if (request.status == 200) { if (onSuccess) { onSuccess(request.responseText); } }
        else if (onError) { onError(request.status); }
    };
    request.send(data || null);
}
// 模拟点击链接：执行 onclick，并在目标框架中打开。
function ToClick(a) {
    if (!a) { return; }
    if (a.onclick) { a.onclick(); }
    var target = a.target ? window.parent.frames[a.target] || window.top.frames[a.target] : null;
    (target || window).location = a.href;
}
// 折叠/展开左侧第一级菜单框架。
var IsRely = false;
function Rely(img) {
    var frameset = window.parent.document.getElementsByTagName("frameset")[0];
    if (!frameset) { return; }
    if (!IsRely) { frameset.setAttribute("data-cols", frameset.cols); frameset.cols = "0," + frameset.cols.substr(frameset.cols.indexOf(",") + 1); }
    else { frameset.cols = frameset.getAttribute("data-cols"); }
    IsRely = !IsRely;
}
