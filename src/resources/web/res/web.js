// Ticks all checkboxes of the list, or unticks them when all are ticked.
function checkAll(list) {
	if (!list) return;
	if (list.length === undefined) list = [list];
	var all = true;
	for (var i = 0; i < list.length; i++) all = all && list[i].checked;
	for (var i = 0; i < list.length; i++) list[i].checked = !all;
}

// Ticks every checkbox between the first and the last ticked one.
function checkRange(list) {
	if (!list || list.length === undefined) return;
	var first = -1, last = -1;
	for (var i = 0; i < list.length; i++) {
		if (list[i].checked) {
			if (first < 0) first = i;
			last = i;
		}
	}
	for (var i = first; i >= 0 && i <= last; i++) list[i].checked = true;
}

// Sends form f with the command cmd.
function runCmd(cmd) {
	f.cmd.value = cmd;
	f.submit();
}
