/* 用户账号表单检查 */
function CheckAddAccount() {
    var form = document.forms["account"];
    if (form.accountname.value.replace(/\s/g, "") == "") { ShowMessageDialog("提示", "账号不能为空"); return false; }
    return CheckExtension("photo");
}
function CheckUpdateAccount() { return CheckExtension("photo"); }
