//登录页面: 焦点放在密码框
document.addEventListener("DOMContentLoaded", function()
{
    document.forms["client"].elements["password"].focus();
});
