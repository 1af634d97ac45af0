// UEditor 的替代：页面调用 new baidu.editor.ui.Editor().render("content")，这里保留原有的 textarea，
// 内容以 HTML 原样填写；分页符写作 {$lordator_page_break_tag}。
var baidu = { editor: { ui: { Editor: function () {
    this.render = function (id) {
        var textarea = document.getElementById(id);
        if (textarea) { textarea.style.width = "100%"; textarea.style.height = "360px"; }
    };
} } } };
