// Base library of every script context: ScriptContextBase evaluates it first, before the global
// libraries, so they may build on what it defines. In its plainest form it defines nothing.
