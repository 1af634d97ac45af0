/* 上传检查：头像只能是图片文件 */
function CheckExtension(id) {
    var file = document.getElementById(id);
    if (file == null || file.value == "") { return true; }
    if (!/\.(gif|jpg|jpeg|png|bmp)$/i.test(file.value)) { alert("头像只能是图片文件(gif,jpg,png,bmp)"); return false; }
    return true;
}
