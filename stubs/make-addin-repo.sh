#!/usr/bin/env bash
# Stand-in for an add-in repository on the web: builds a local Mono.Addins repository from the
# project's own add-ins in bin/ with mautil (mono-addins-utils): one .mpack per add-in, then the
# index (main.mrep, root.mrep). Register it by its file:// address, which is the last line printed.
# Usage: stubs/make-addin-repo.sh [REPO_DIR [ADDIN.dll ...]]
#   REPO_DIR defaults to stubs/build/addin-repo; the add-ins default to those of PidController.dll
#   and Nodes.dll that are built. The program folder is $MELLENIA_BIN (default bin/).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
bin=$(cd "${MELLENIA_BIN:-$here/../bin}" && pwd)
repo=${1:-$here/build/addin-repo}
shift $(( $# > 0 ? 1 : 0 ))
addins=("${@:-PidController.dll}")
[ $# -gt 0 ] || addins+=(Nodes.dll)
reg=$(mktemp -d)
trap 'rm -rf "$reg"' EXIT
mkdir -p "$repo"
repo=$(cd "$repo" && pwd)
# A scratch registry that knows the add-in root (Mellenia.PluginApi.dll) in bin/, so mautil can read the add-ins.
mautil -reg "$reg" -p "$bin" reg-update >&2
for dll in "${addins[@]}"; do
  if [ -f "$bin/$dll" ]; then mautil -reg "$reg" -p "$bin" pack "$bin/$dll" -d:"$repo" >&2; else echo "skipped (not built): $dll" >&2; fi
done
mautil -reg "$reg" -p "$bin" rep-build "$repo" >&2
echo "file://$repo"
