// 管理员、编辑账号表单（新建或修改）的检查：检查正在提交的表单。
function CheckAccount() {
    var form = document.activeElement && document.activeElement.form;
    if (!form || !form.elements["email"]) {
        for (var i = 0; i < document.forms.length; i++) { if (document.forms[i].elements["email"]) { form = document.forms[i]; } }
    }
    if (form.elements["fullname"].value.trim() == "") { alert("请填写姓名"); form.elements["fullname"].focus(); return false; }
    if (!/^[^@\s]+@[^@\s]+\.[^@\s]+$/.test(form.elements["email"].value.trim())) { alert("请填写正确的邮箱"); form.elements["email"].focus(); return false; }
    return true;
}
