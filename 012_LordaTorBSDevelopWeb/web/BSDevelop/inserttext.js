//在编辑框的光标处插入文本

var cursorStart = 0;
var cursorEnd = 0;

function TraceCursorPosition(textarea)
{
    cursorStart = textarea.selectionStart;
    cursorEnd = textarea.selectionEnd;
}

function InsertText(text)
{
    var content = document.getElementById("content");
    content.value = content.value.substring(0, cursorStart) + text + content.value.substring(cursorEnd);
    cursorStart = cursorEnd = cursorStart + text.length;
    content.focus();
    content.setSelectionRange(cursorStart, cursorEnd);
}
