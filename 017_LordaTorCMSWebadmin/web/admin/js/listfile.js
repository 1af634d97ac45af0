// 文件列表：新建文件夹前检查名称。
function CheckAddDirectory() {
    var name = document.getElementsByName("directoryname")[0].value.trim();
    if (name == "" || /[\\\/:\*\?"<>\|]/.test(name)) { alert("请填写正确的文件夹名称"); return false; }
    return true;
}
