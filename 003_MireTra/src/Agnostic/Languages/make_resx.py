#!/usr/bin/env python3
"""Writes LANG.resx and ENG.resx beside this script from the property names of Lang/LANG.Designer.cs.

LANG maps every name to itself: its values are the keys into ENG and the HTTP function names.
ENG gives English text only where a caller needs it; Languages.getText falls back to the key:
- nouns, adjectives and verbs (func_noun_*, http_noun_*, func_adjective_*, func_verb_*) are XML element
  names that the clients read, so their text is the words run together, in lower case;
- texts with parameters (*_1p, *_2p, *_3p) are format strings and get their {0}.. placeholders;
- the texts in ENG_TEXT below, which the clients compare.
Run it again after LANG.Designer.cs changes: python3 make_resx.py
"""
import os, re
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
ENG_TEXT = {
    "func_noun_proc_folder": "processfolder",
    "func_noun_task": "Task",
    "func_verb_added": "Added",
    "func_verb_updated": "Updated",
    "func_verb_deleted": "Deleted",
    "func_noun_task_name": "task name",
    "func_noun_running_state": "Running",
    "func_noun_batch_files": "batchfile",
    "func_noun_blank_task": "Blank Task",
    "func_noun_default": "Default",
    "func_noun_applied_variables": "applicablevariables",
    "func_adjective_ok": "OK",
    "http_msg_logging_set": "Logging set: {0}",
    "err_task_count_not_supported": "The current service does not support more tasks",
    "http_func_handshake": "Client Service Handshake",
    "http_noun_result": "Return",
    "http_noun_name": "Name",
    "http_noun_version": "Version",
    "http_noun_copyright": "Copyright",
    "http_noun_framework": "Framework",
    "http_noun_status": "Status",
    "http_noun_status_started": "Started",
    "http_noun_status_stopped": "Stopped",
    "service_msg_local_access_only": "Non-local access to service prohibited.",
    "err_credentials_invalid": "The credential file could not be read or was invalid",
    "err_task_licence_mismatch_1p": "The task {0} is not compatible with the licence on this machine",
}
HEAD = ('<?xml version="1.0" encoding="utf-8"?>\n<root>\n'
        '  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>\n'
        '  <resheader name="version"><value>2.0</value></resheader>\n'
        '  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n'
        '  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n')


def english(key):
    if key in ENG_TEXT:
        return ENG_TEXT[key]
    m = re.match(r"(func_noun|http_noun|func_adjective|func_verb)_(.+)$", key)
    if m:
        return m.group(2).replace("_", "")
    m = re.match(r"(.+)_([0-9])p$", key)
    if m:
        words = m.group(1).replace("_", " ")
        return words[0].upper() + words[1:] + ": " + ", ".join("{%d}" % i for i in range(int(m.group(2))))
    return None


def write(name, pairs):
    with open(os.path.join(HERE, name + ".resx"), "w", encoding="utf-8", newline="\n") as f:
        f.write(HEAD)
        for k, v in pairs:
            f.write('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (k, escape(v)))
        f.write("</root>\n")


keys = re.findall(r"public static string (\w+)", open(os.path.join(HERE, "..", "Lang", "LANG.Designer.cs"), encoding="utf-8").read())
write("LANG", [(k, k) for k in keys])
write("ENG", [(k, english(k)) for k in keys if english(k) is not None])
