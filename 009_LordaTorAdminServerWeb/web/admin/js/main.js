/* 管理员账号表单检查 */
function CheckAccount() {
    var form = document.forms["account"];
    if (form.fullname.value.replace(/\s/g, "") == "") { ShowMessageDialog("提示", "姓名不能为空"); return false; }
    if (form.email.value.replace(/\s/g, "") == "") { ShowMessageDialog("提示", "邮箱不能为空"); return false; }
    return true;
}
