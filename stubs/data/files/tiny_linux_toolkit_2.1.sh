#!/bin/sh
# Tiny Linux Toolkit 2.1 installer (made-up sample)
PREFIX=${PREFIX:-/usr/local}
set -e

# tlk-ls
echo "installing tlk-ls into $PREFIX/bin"
install -m 0755 bin/tlk-ls "$PREFIX/bin/tlk-ls"
test -x "$PREFIX/bin/tlk-ls" || { echo "tlk-ls failed"; exit 1; }

# tlk-grep
echo "installing tlk-grep into $PREFIX/bin"
install -m 0755 bin/tlk-grep "$PREFIX/bin/tlk-grep"
test -x "$PREFIX/bin/tlk-grep" || { echo "tlk-grep failed"; exit 1; }

# tlk-sum
echo "installing tlk-sum into $PREFIX/bin"
install -m 0755 bin/tlk-sum "$PREFIX/bin/tlk-sum"
test -x "$PREFIX/bin/tlk-sum" || { echo "tlk-sum failed"; exit 1; }

# tlk-cat
echo "installing tlk-cat into $PREFIX/bin"
install -m 0755 bin/tlk-cat "$PREFIX/bin/tlk-cat"
test -x "$PREFIX/bin/tlk-cat" || { echo "tlk-cat failed"; exit 1; }

# tlk-wc
echo "installing tlk-wc into $PREFIX/bin"
install -m 0755 bin/tlk-wc "$PREFIX/bin/tlk-wc"
test -x "$PREFIX/bin/tlk-wc" || { echo "tlk-wc failed"; exit 1; }

# tlk-head
echo "installing tlk-head into $PREFIX/bin"
install -m 0755 bin/tlk-head "$PREFIX/bin/tlk-head"
test -x "$PREFIX/bin/tlk-head" || { echo "tlk-head failed"; exit 1; }

# tlk-tail
echo "installing tlk-tail into $PREFIX/bin"
install -m 0755 bin/tlk-tail "$PREFIX/bin/tlk-tail"
test -x "$PREFIX/bin/tlk-tail" || { echo "tlk-tail failed"; exit 1; }

# tlk-sort
echo "installing tlk-sort into $PREFIX/bin"
install -m 0755 bin/tlk-sort "$PREFIX/bin/tlk-sort"
test -x "$PREFIX/bin/tlk-sort" || { echo "tlk-sort failed"; exit 1; }

echo "done: Tiny Linux Toolkit 2.1"
