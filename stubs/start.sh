#!/usr/bin/env bash
# Starts the program with the local servers of stubs/services.sh. On the first start it writes a settings file beside the
# program that points at them (later starts keep what the settings dialog saved).
set -eu
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServer -nologo -v q
dotnet build src -nologo -v q
HD_SEED=stubs/start-data.sql bash stubs/services.sh start
bin=src/bin/Debug/net48
work=${HD_SERVICES:-/tmp/hd-services}/work
mkdir -p "$work/raw" "$work/share" "$work/storage/Upload" "$work/storage/Archive" "$work/agent-events"
if [ ! -f "$bin/CommunicationServer.settings.xml" ]; then
  cat > "$bin/CommunicationServer.settings.xml" <<XML
<?xml version="1.0"?>
<Settings>
  <Database><ConnectionString>Data Source=127.0.0.1,14330;Initial Catalog=HelpDesk;User ID=hd;Password=secret</ConnectionString></Database>
  <Mail><Protocol>I</Protocol><Host>127.0.0.1</Host><Port>10143</Port><UserName>helpdesk</UserName><Password>secret</Password></Mail>
  <Folder><Enabled>true</Enabled><Path>$work/storage</Path></Folder>
  <Paths><WorkingFolder>$work/raw</WorkingFolder><AttachmentShareFolder>$work/share</AttachmentShareFolder><AgentEventFolder>$work/agent-events</AgentEventFolder></Paths>
  <Timers><InboundMailInterval>1</InboundMailInterval><EmailReminderTimerInterval>1</EmailReminderTimerInterval></Timers>
</Settings>
XML
fi
mono "$bin/CommunicationServer.exe"
