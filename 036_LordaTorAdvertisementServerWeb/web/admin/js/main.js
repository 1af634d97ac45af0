/* 广告管理脚本 */
function CheckAdvertisement() {
    var form = document.forms["advertisement"];
    if (form.title.value.replace(/\s/g, "") == "") { ShowMessageDialog("提示", "标题不能为空"); return false; }
    return true;
}
/* 地址由管理员填写：选择按钮把光标移到对应的输入框 */
function SelectLinkFile(id) { $(id).focus(); }
function SelectImageFile(id) { $(id).focus(); }
function SelectMediaFile(id) { $(id).focus(); }
