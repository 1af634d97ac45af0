// 上传前检查扩展名
function CheckUpload(id, extensions) {
	var input = document.getElementById(id);
	var name = input.value.toLowerCase();
	var ext = name.substring(name.lastIndexOf(".") + 1);
	if (name != "" && ("," + extensions + ",").indexOf("," + ext + ",") < 0) {
		alert("只能上传以下类型的文件: " + extensions);
		input.value = "";
		return false;
	}
	return true;
}
