// 文章、引用编辑表单的检查与联动。
function CheckArticle() {
    var form = document.forms["article"] || document.forms[0];
    if (form.elements["title"].value.trim() == "") { alert("请填写标题"); form.elements["title"].focus(); return false; }
    if (form.elements["type"] && form.elements["type"].value == "2" && form.elements["url"].value.trim() == "") { alert("请填写跳转网址"); return false; }
    return true;
}
function CheckQuote() {
    var form = document.forms["quote"] || document.forms[0];
    if (form.elements["title"].value.trim() == "") { alert("请填写标题"); form.elements["title"].focus(); return false; }
    if (form.elements["url"].value.trim() == "") { alert("请填写网址"); form.elements["url"].focus(); return false; }
    return true;
}
// 类型 1 为内容，类型 2 为外部链接。
function ChangeArticleType(select) {
    if ($("contentcontainer")) { $("contentcontainer").style.display = select.value == "2" ? "none" : ""; }
    if ($("url")) { $("url").style.display = select.value == "2" ? "" : "none"; }
    if ($("wapurl")) { $("wapurl").style.display = select.value == "2" ? "" : "none"; }
}
