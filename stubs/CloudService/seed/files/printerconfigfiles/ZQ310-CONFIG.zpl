Bratero config v2
^XA^MNY^XZ
