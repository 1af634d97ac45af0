// 上传前检查扩展名，合格才启用上传按钮
function CheckUpload(id, extensions) {
	var input = document.getElementById(id);
	var name = input.value.toLowerCase();
	var ext = name.substring(name.lastIndexOf(".") + 1);
	if (name != "" && ("," + extensions + ",").indexOf("," + ext + ",") < 0) {
		alert("只能上传以下类型的文件: " + extensions);
		input.value = "";
		document.getElementById("upload").disabled = true;
		return false;
	}
	document.getElementById("upload").disabled = name == "";
	return true;
}
