// 文件选择页（在选择对话框的 iframe 中打开）的共用脚本；选择由页内的 F() 交给父页面的 FileSelected()。
