// 站点、频道、文件服务器表单的检查与联动。
function CheckRequired(form, names) {
    for (var i = 0; i < names.length; i++) {
        var input = form.elements[names[i][0]];
        if (input && !input.disabled && input.value.trim() == "") { alert("请填写" + names[i][1]); input.focus(); return false; }
    }
    return true;
}
function CheckSite() { return CheckRequired(document.forms["site"] || document.forms[0], [["fullname", "站点名称"], ["connectionname", "数据库连接"]]); }
function CheckChannel() { return CheckRequired(document.forms["channel"] || document.forms[0], [["fullname", "频道名称"]]); }
function CheckServer() {
    var form = document.forms["server"] || document.forms[0];
    return CheckRequired(form, form.elements["mode"] && form.elements["mode"].value == "1" ? [["fullname", "名称"], ["ftphost", "FTP主机"]] : [["fullname", "名称"]]);
}
// 只有独立的 FTP 主机（模式 1）需要主机、账号和密码。
function ChangeServerMode(select) {
    var ids = ["ftphost", "ftpusername", "ftppassword"];
    for (var i = 0; i < ids.length; i++) { if ($(ids[i])) { $(ids[i]).style.display = select.value == "1" ? "" : "none"; } }
}
// 空频道（类型 1）没有内容，不能跳转到第一条内容。
function ChangeChannelType(select) {
    var ids = ["firstinfourl", "wapfirstinfourl"];
    for (var i = 0; i < ids.length; i++) { if ($(ids[i])) { $(ids[i]).style.display = select.value == "1" ? "none" : ""; } }
}
