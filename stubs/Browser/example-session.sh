#!/usr/bin/env bash
# An example session of the reader's page for the browser stand-in: prints the page's calls,
# paced as a reader would make them, for the Reader's standard input (see README.md).
call() { echo "bridge.$1"; sleep "${2:-0.3}"; }
call 'documentLoaded()' 1.5
call 'getLibraryXml()'
call 'downloadBook("sample.zip", 1, false, "2")' 3
call 'getLibraryBookDownloaded("sample.zip")'
call 'unzipEpub("sample.zip")'
call 'bookReady()'
call 'getSoundTypes()'
call 'setReadingSpeed(200)'
call 'setWordIndex(16)'
call 'resume()'
# At 200 words a minute a word lasts 0.3 s: read on into the rain and past the bell.
for word in $(seq 17 24) $(seq 48 54); do call "setWordIndex($word)"; done
call 'mute("Ambient")' 1
call 'mute("Ambient")'
call 'setSoundTypeVolume("Music", 50)' 1
call 'pause()' 1
call 'resume()' 1
call 'setWordIndex(62)' 1
call 'stop()'
